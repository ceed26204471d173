/*
 * Edits the Image property of image buttons and image elements as free text. A button opens a
 * binding dialog that lists the app's image names in a combo box. The text field becomes read-only
 * when the edited value is a multi-binding, checked each time the editor gains focus.
 */
using ICSharpCode.WpfDesign.PropertyGrid;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using App.Converters;

[PropertyEditor(typeof(AlveMex.Controls.ImageButton), nameof(AlveMex.Controls.ImageButton.Image))]
[PropertyEditor(typeof(AlveMex.Controls.ImageElement), nameof(AlveMex.Controls.ImageElement.Image))]
public sealed class ImageEditor : PropertyEditorBase
{
    public ImageEditor()
    {
        IsReadOnly = false;

        ButtonClick += ImageEditor_ButtonClick;
        GotFocus += ImageEditor_GotFocus;

        // PropertyChanged pushes every keystroke to the property instead of waiting for focus to
        // leave.
        SetBinding(ValueProperty, new Binding("Value")
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            Converter = new BindingValueConverter(this)
        });
    }

    /// <summary>
    /// Recomputed on each focus so it follows the current value; a null node or value item gives
    /// false, so the field stays editable.
    /// </summary>
    void ImageEditor_GotFocus(object sender, RoutedEventArgs e)
    {
        IsReadOnly = (DataContext as PropertyNode)?.ValueItem?.Component is System.Windows.Data.MultiBinding;
    }

    void ImageEditor_ButtonClick(object sender, RoutedEventArgs e)
    {
        // Names are taken from the app view model when the button is clicked, not when the editor
        // is built.
        var names = AlveMex.AppViewModel.Current.ImageNames.Select(x => x.ImageName);
        new AlveMex.Designer.Dialogs.BindingDialog
        {
            ValueControl = new ComboBoxBase
            {
                ItemsSource = names,
                ItemTemplate = EditorResources.ByteImageDataTemplate(),
                ItemContainerStyle = EditorResources.ComboBoxItemStyle(),
                VerticalContentAlignment = VerticalAlignment.Center
            },
            ValueProperty = System.Windows.Controls.ComboBox.TextProperty,
            Owner = Application.Current.MainWindow,
            DataContext = this,
            PropertyNode = DataContext as PropertyNode
        }.ShowDialog();
    }
}
