/*
 * Modal dialog for composing an HTTP status request from a method, a URI, a content type and a
 * body typed into a rich text box. LoadStatusRequest fills the controls from an existing request.
 * The OK button builds a new request from the controls, exposes it through StatusRequest and
 * closes with a true result, while Cancel closes with false. StatusRequest stays null until OK is
 * pressed, so callers read it only after a true result.
 */
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using AlveMex.Data;
using AlveMex.Controls;

namespace AlveMex.Designer.PropertyGrid.Editors;

/// <summary>
/// Interaction logic for HttpStatusRequestDialog.xaml
/// </summary>
public partial class HttpStatusRequestDialog : DialogWindow {
    public HttpStatusRequest StatusRequest { get; private set; }

    public HttpStatusRequestDialog() {
        InitializeComponent();
    }

    public void LoadStatusRequest(HttpStatusRequest request) {
        MethodComboBox.SelectedItem = request.Method;
        uriTextBox.Text = request.URI;
        contentTypeTextBox.Text = request.ContentType;
        // A null or empty body leaves the document as the markup created it.
        if (!string.IsNullOrEmpty(request.Content)) {
            var doc = new FlowDocument();
            doc.Blocks.Add(new Paragraph(new Run(request.Content)));
            contentTextBox.Document = doc;
        }
    }

    private void okButton_Click(object sender, RoutedEventArgs e) {
        StatusRequest = new HttpStatusRequest();
        StatusRequest.Method = (HttpMethod)MethodComboBox.SelectedItem;
        StatusRequest.URI = uriTextBox.Text;
        StatusRequest.ContentType = contentTypeTextBox.Text;
        StatusRequest.Content = GetTextFromRichTextBox(contentTextBox);
        DialogResult = true;
    }
    
    private string GetTextFromRichTextBox(System.Windows.Controls.RichTextBox textBox)
    {
        var text = new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd).Text;
        var removedChars = new[] { '\r', '\n' };
        // Trailing carriage returns and line feeds are removed one at a time, so "abc\r\n\r\n"
        // becomes "abc". A body of only line breaks ends as an empty string, and inner line breaks
        // are kept.
        while (text.Length > 0 && removedChars.Any(x => x == text[text.Length - 1]))
        {
            text = text.Remove(text.Length - 1, 1);
        }
        return text;
    }

    private void cancelButton_Click(object sender, RoutedEventArgs e) {
        DialogResult = false;
    }

}
