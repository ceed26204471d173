/*
 * Supplies the property-grid editor for HttpClient.StatusRequest. Clicking edit opens a generic
 * object editor on a copy of the current value, or on a new HttpStatusRequest when none is set.
 * The copy is written back to the property only when the dialog returns true.
 */
using AlveMex.Data;
using System;
using System.Windows;

namespace App.Converters
{
    [ICSharpCode.WpfDesign.PropertyGrid.PropertyEditor(typeof(HttpClient), nameof(HttpClient.StatusRequest))]
    public sealed partial class StatusRequestDialog : PropertyEditorBase
    {
        public StatusRequestDialog()
        {
            InitializeComponent();
        }

        private void OnEditClick(object sender, RoutedEventArgs e)
        {
            var node = DataContext as PropertyEditorControl;
            var statusRequest = node.Value as HttpStatusRequest;

            object editObject;
            if (statusRequest == null)
            {
                editObject = Activator.CreateInstance(typeof(HttpStatusRequest));
            }
            else
            {
                // The clone is edited so that cancelling the dialog leaves the stored request
                // unchanged.
                editObject = ObjectCloner.Clone(statusRequest);
            }

            var dlg = new EditorDialog(new GenericObjectEditor(editObject, null), null);
            dlg.Title = StringTable.GetString(1892168223);
            dlg.Owner = Application.Current.MainWindow;
            if (dlg.ShowEditor(new string[0]) == true)
            {
                node.Value = editObject;
            }
        }
    }
}
