/*
 * Editor for the Html property type that edits the value as text in a modal HtmlDialog opened by a
 * click. The current value is read from the DataContext as a string and written back only when the
 * dialog is confirmed. Reads and writes both accept a PropertyNode or a PropertyItem as context;
 * any other context, null included, throws.
 */
using System;
using System.Windows;
using ICSharpCode.WpfDesign.PropertyGrid;
using AlveMex.Designer.Dialogs;

namespace AlveMex.Designer.PropertyGrid.Editors;

/// <summary>
/// Interaction logic for HtmlEditor.xaml
/// </summary>
[TypeEditor(typeof(AlveMex.Controls.Html))]
public partial class HtmlEditor {
    public HtmlEditor() {
        InitializeComponent();
    }
    
    private string GetCurrentValue() {
        if (DataContext is PropertyNode) {
            return (DataContext as PropertyNode).Value?.ToString();
        }
        if (DataContext is PropertyItem) {
            return (DataContext as PropertyItem).Value?.ToString();
        }
        throw new ArgumentNullException();
    }
    
    private void UpdateValue(string value) {
        // A PropertyNode receives a new Html object built from the text, while a PropertyItem
        // receives the raw string.
        if (DataContext is PropertyNode) {
            (DataContext as PropertyNode).Value = new AlveMex.Controls.Html(value);
        }
        else if (DataContext is PropertyItem) {
            (DataContext as PropertyItem).Value = value;
        }
        else {
            throw new ArgumentNullException();
        }
    }

	private void open_Click(object sender, System.Windows.RoutedEventArgs e) {
        HtmlDialog ed = new HtmlDialog();
        ed.Text = GetCurrentValue();
		bool? result = ed.ShowDialog();
		// Only an explicit true result writes back; false or null leaves the property unchanged.
		if (result == true) {
            UpdateValue(ed.Text);
		};	 
	}
}
