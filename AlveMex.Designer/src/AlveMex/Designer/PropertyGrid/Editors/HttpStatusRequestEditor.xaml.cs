/*
 * Property editor for HttpClient.StatusRequest that edits the request in a generic object editor
 * dialog owned by the main window. The dialog works on a fresh or copied object, so cancelling
 * leaves the current value untouched. Only a confirmed dialog replaces the property value with the
 * edited object.
 */
using System;
using System.Windows;
using ICSharpCode.WpfDesign.PropertyGrid;
using ICSharpCode.WpfDesign.PropertyGrid.Editors;
using AlveMex.Designer.Services;
using AlveMex.Data;

namespace AlveMex.Designer.PropertyGrid.Editors;

/// <summary>
/// Interaction logic for HttpStatusRequestEditor.xaml
/// </summary>
[PropertyEditor(typeof(AlveMex.Data.HttpClient), nameof(AlveMex.Data.HttpClient.StatusRequest))]
public partial class HttpStatusRequestEditor {

    public HttpStatusRequestEditor() {
        InitializeComponent();
    }

    private void open_Click(object sender, System.Windows.RoutedEventArgs e) {
        // The DataContext is expected to be a PropertyItem.
        var prop = DataContext as PropertyItem;
        var obj = prop.Value as HttpStatusRequest;
        var type = typeof(HttpStatusRequest);
        object value = null;
        // With no current request, a new one is made through its parameterless constructor;
        // otherwise the result of Copy is edited instead of the original.
        if (obj == null) {
            value = Activator.CreateInstance(type);
        }
        else {
            value = obj.Copy();
        }

        var tmp = new ObjectEditorDialog(
            new GenericObjectEditor(value, null), null);
        tmp.Title = $"HTTP Status Request";
        tmp.Owner = Application.Current.MainWindow;
        var result = tmp.ShowDialog(new string[0]);
        if (result == true) {
            prop.Value = tmp.EditObject;
        }
    }
}
