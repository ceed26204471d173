/*
 * Builds WPF templates and styles at runtime by parsing XAML text with XamlReader. The results are
 * a tab header data template, a TabItem style with a caller-given background, a canvas-based items
 * panel holding an oriented StackPanel, and a default items panel made of a single Line.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

internal static class ResourceTemplates
{
    /// <summary>
    /// Wraps the header in a Grid whose VerticalAlignment binds two-way to MajorDimensionAlignment
    /// on the data context.
    /// </summary>
    public static DataTemplate LoadDataTemplate()
    {
        var template = @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                  xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
    <Grid VerticalAlignment=""{Binding MajorDimensionAlignment, Mode=TwoWay}"">
    <ContentPresenter
        Content=""{Binding Header}""
        ContentSource=""Header""/>
        </Grid>
</DataTemplate>";

        return (DataTemplate)XamlReader.Parse(template);
    }

    /// <summary>
    /// The background string is inserted into the XAML as is, so it must be a valid attribute value
    /// or Parse throws. In the interpolated part, {0} is an expression, which makes BorderThickness
    /// always "0". The header template is taken from the resource keyed FormsMenuHeaderTemplate.
    /// </summary>
    public static Style LoadStyle(string background)
    {
        return (Style)XamlReader.Parse(@"<Style xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" TargetType=""TabItem"" >
            <Setter Property=""Background"" Value=""" + background + @"""/>" + $@"
            <Setter Property=""Padding"" Value=""10,10,5,5""/>
            <Setter Property=""BorderThickness"" Value=""{0}""/>" + @"
            <Setter Property=""MinWidth"" Value=""0""/>
            <Setter Property=""HorizontalContentAlignment"" Value=""Center""/>
            <Setter Property=""HorizontalAlignment"" Value=""Stretch""/>
            <Setter Property=""Margin"" Value=""2,0,2,0""/>
            <Setter Property=""HeaderTemplate"" Value=""{StaticResource FormsMenuHeaderTemplate}""/>
        </Style>");
    }

    /// <summary>
    /// The canvas pushes its own actual width and height into attached properties and declares a
    /// comparer resource pairing h with greater and v with greaterOrEqual.
    /// </summary>
    public static ItemsPanelTemplate LoadItemsPanel(Orientation orientation, string afterTabHook, string anchorPosition)
    {
        var template = @"<ItemsPanelTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                 xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""
                 xmlns:d=""http://schemas.microsoft.com/expression/blend/2006""
                 xmlns:forms=""clr-namespace:Xamarin.Forms.Platform.WPF;assembly=Xamarin.Forms.Platform.WPF"">
            <Canvas  forms:AttachedProperties.ActualWidthBinding = ""{Binding ActualWidth, RelativeSource={RelativeSource Self}}""
                     forms:AttachedProperties.ActualHeightBinding = ""{Binding ActualHeight, RelativeSource={RelativeSource Self}}"" >

                <Canvas.Resources>
                    <forms:ComparerConverter x:Key=""Comparer"" >
                        <forms:ComparerConverter.Comparer>
                            <forms:ComparerPairing Key=""h"" Value=""greater""/>
                            <forms:ComparerPairing Key=""v"" Value=""greaterOrEqual""/>
                        </forms:ComparerConverter.Comparer>
                    </forms:ComparerConverter>
                </Canvas.Resources>

                ";

        // orientation.ToString() yields the enum name, such as Horizontal, which the StackPanel's
        // Orientation attribute accepts.
        return (ItemsPanelTemplate)XamlReader.Parse(template + $@"<StackPanel Orientation=""{orientation.ToString()}"" forms:AttachedProperties.AnchorPosition=""{anchorPosition}""/>" + @"
            </Canvas>
        </ItemsPanelTemplate>");
    }

    /// <summary>
    /// This xmlns maps forms to the AlveMex platform assembly, not Xamarin.Forms.Platform.WPF as in
    /// LoadItemsPanel.
    /// </summary>
    public static ItemsPanelTemplate LoadDefaultItemsPanel()
    {
        return (ItemsPanelTemplate)XamlReader.Parse(
            @"<ItemsPanelTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                 xmlns:forms=""clr-namespace:AlveMex.Forms.Platform.WPF;assembly=AlveMex.Forms.Platform.WPF"" >
                   <forms:Line />
               </ItemsPanelTemplate>");
    }
}
