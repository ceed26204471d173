/*
 * Edits an HTTP status request in a dialog. LoadRequest copies a request into the method, URI,
 * content-type and rich-text content boxes. The OK handler builds a new request from those boxes,
 * and the caller then reads it through GetRequest.
 */
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using String = System.String;

namespace App.Converters
{
    public sealed partial class HttpRequestDialog : ToolWindowBase
    {
        public HttpRequestDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stays null until OK is clicked, so a cancelled dialog leaves GetRequest returning null.
        /// </summary>
        private HttpStatusRequest m_Request = null;
        public HttpStatusRequest GetRequest() => m_Request;
        private void SetRequest(HttpStatusRequest request) => m_Request = request;

        public void LoadRequest(HttpStatusRequest request)
        {
            methodBox.SelectedItem = request.Method;
            uriBox.Text = request.URI;
            contentTypeBox.Text = request.ContentType;

            // Empty content leaves the rich-text box's existing document in place rather than
            // clearing it.
            if (!String.IsNullOrEmpty(request.Content))
            {
                FlowDocument doc = new FlowDocument();
                doc.Blocks.Add(new Paragraph(new Run(request.Content)));
                contentBox.Document = doc;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            SetRequest(new HttpStatusRequest());
            GetRequest().Method = (HttpMethod)methodBox.SelectedItem;
            GetRequest().URI = uriBox.Text;
            GetRequest().ContentType = contentTypeBox.Text;
            GetRequest().Content = RichTextBoxContent(contentBox);
            DialogResult = true;
        }

        private string RichTextBoxContent(RichTextBox rtb)
        {
            string plainText = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd).Text;
            char[] reservedChars = new char[] { '\r', '\n' };
            // TextRange text of a FlowDocument ends with a paragraph break, so trailing CR and LF
            // characters are trimmed one at a time. For example, "abc\r\n" becomes "abc", an empty
            // document gives "", and inner line breaks are kept.
            while (plainText.Length > 0 && reservedChars.Contains(plainText[plainText.Length - 1]))
                plainText = plainText.Remove(plainText.Length - 1, 1);
            return plainText;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
