/*
 * Auto-complete combo box that edits background images of groups, group collections, page controls
 * and content pages, and the thumb of the Slider control. Its text is bound two-way to Value and
 * updated on every keystroke, with the shared icon template and container style. On each focus the
 * items are replaced by the names of the images known to the view model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;
using Binding = System.Windows.Data.Binding;
using System.Windows.Controls;
using DotNetKit.Windows.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;
using AlveMex.Data;
using AlveMex.Controls;
using AlveMex.Designer.Controls;
using AlveMex.Designer.Data;
using Slider = AlveMex.Controls.Slider;

namespace AlveMex.Designer.PropertyGrid.Editors;

[PropertyEditor(typeof(Group), nameof(Group.BackgroundImage))]
[PropertyEditor(typeof(GroupCollection), nameof(GroupCollection.BackgroundImage))]
[PropertyEditor(typeof(PageControlBase), nameof(PageControlBase.BackgroundImage))]
[PropertyEditor(typeof(ContentPage), nameof(ContentPage.BackgroundImage))]
[PropertyEditor(typeof(Slider), nameof(Slider.Thumb))]
public class ImagePropertyEditor : AutoCompleteComboBox {

    public ImagePropertyEditor() {
        SetBinding(TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        ItemTemplate = global::App.Converters.EditorResources.GetIconItemTemplate();
        ItemContainerStyle = global::App.Converters.EditorResources.GetIconItemContainerStyle();
        VerticalContentAlignment = VerticalAlignment.Center;
        GotFocus += NavigatePagesEditor_GotFocus;
    }

    private void NavigatePagesEditor_GotFocus(object sender, RoutedEventArgs e) {
       // Only the ImageName of each entry is listed; the Select runs lazily, so the names are read
       // when the box enumerates them.
       ItemsSource = AppViewModel.Current.ImageNames.Select(x => x.ImageName);
    }
}
