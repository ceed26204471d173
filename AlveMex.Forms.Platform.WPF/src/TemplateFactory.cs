/*
 * Builds WPF items panel and data templates by parsing XAML text at run time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

internal static class TemplateFactory
{
    internal static ItemsPanelTemplate CreateItemsPanelTemplate(int wrapOrientation)
    {
        string template;
        // A non-negative value selects a VirtualizingWrapPanel with that number written as its
        // Orientation; any negative value gives a plain StackPanel.
        if (wrapOrientation >= 0)
        {
            template = $"<ItemsPanelTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
                       $"<VirtualizingWrapPanel Orientation=\"{wrapOrientation}\"/>" +
                       $"</ItemsPanelTemplate>";
        }
        else
        {
            template = "<ItemsPanelTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
                       "<StackPanel/>" +
                       "</ItemsPanelTemplate>";
        }

        return (ItemsPanelTemplate)XamlReader.Parse(template);
    }

    internal static DataTemplate CreateDataTemplate()
    {
        // Each item's content is sized to the ActualWidth of its enclosing ListBoxItem and
        // stretched; doubled braces are literal braces in the interpolated string.
        string templateStr =
            $"<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">" +
            $"<ContentPresenter Content=\"{{Binding}}\" Width=\"{{Binding ActualWidth, RelativeSource={{RelativeSource FindAncestor, AncestorType={{x:Type ListBoxItem}}}}}}\" HorizontalAlignment=\"Stretch\"  />" +
            $"</DataTemplate>";

        return (DataTemplate)XamlReader.Parse(templateStr);
    }
}
