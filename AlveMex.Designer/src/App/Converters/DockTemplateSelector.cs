/*
 * Picks one of two data templates for AvalonDock layout content. Content whose ContentId equals a
 * fixed string-table entry gets MatchedTemplate, and any other content gets DefaultTemplate.
 */
using System.Text;
using System.Windows.Controls;
using System.Windows;
namespace App.Converters
{
    public sealed class DockTemplateSelector : DataTemplateSelector
    {
        private DataTemplate matchedTemplate;
        private DataTemplate defaultTemplate;

        public DockTemplateSelector()
        { }

        /// <summary>ContentId一致時のDataTemplate.</summary>
        public DataTemplate MatchedTemplate
        {
            get { return matchedTemplate; }
            set { matchedTemplate = value; }
        }

        /// <summary>それ以外のDataTemplate.</summary>
        public DataTemplate DefaultTemplate
        {
            get { return defaultTemplate; }
            set { defaultTemplate = value; }
        }


        /// <summary>指定アイテムのDataTemplate返してくれるよ.</summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var content = item as Xceed.Wpf.AvalonDock.Layout.LayoutContent;
            // The comparison is exact, case-sensitive string equality, and if the chosen template
            // property was never set, null is returned.
            if (content.ContentId == StringTable.GetString(1892161203))
            {
                return this.MatchedTemplate;
            }
            return this.DefaultTemplate;
        }
    }
}
