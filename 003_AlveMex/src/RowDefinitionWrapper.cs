using Xamarin.Forms;

/// <summary>
/// Wraps a new RowDefinition so its Height can be driven through the "Height" binding.
/// </summary>
internal sealed class RowDefinitionWrapper : ElementHost
{
    private readonly BehaviorBase context;

    public RowDefinitionWrapper(BehaviorBase context) : base(new RowDefinition())
    {
        this.context = context;
        RegisterBinding("Height", new HeightPropertyBinding(RowDefinition.HeightProperty));
    }

    public RowDefinition GetRowDefinition()
    {
        return (RowDefinition)base.GetElement();
    }

    public override BehaviorBase GetContext()
    {
        return context;
    }
}
