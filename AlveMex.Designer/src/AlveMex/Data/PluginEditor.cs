/*
 * Configures the base editor for a plugin so that only its Name property is shown, under the title
 * Plugin.
 */
namespace AlveMex.Data
{
    class PluginEditor : DefaultEditor
    {
        public override string Title => "Plugin";

        public PluginEditor(Plugin newPage) : base(newPage)
        {
            
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            if (propertyName == "Name" )
                return true;
            return false;
        }
    }
}
