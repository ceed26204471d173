/*
 * Edits a GlobalCacheCodeSet value as text in a property grid. A click opens a TextEditDialog
 * filled with the current value and writes the edited text back only if the dialog is accepted.
 * Reads and writes both go through the control's DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.CodeDom;
using Xamarin.Essentials;
using AlveMex.Data;
using ICSharpCode.WpfDesign.PropertyGrid;
using Xamarin.Forms.Platform.WPF;
using ICSharpCode.WpfDesign.Designer.OutlineView;

namespace App.Converters
{
    [PropertyEditor(typeof(AlveMex.Data.GlobalCacheCodeSet), nameof(GlobalCacheCodeSet.Value))]
    public sealed partial class CacheCodeSetEditor : PropertyEditorBase
    {

        public CacheCodeSetEditor()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Returns the value of whichever of the two supported DataContext types is present as a
        /// string, or null when that value is null; any other DataContext throws.
        /// </summary>
        private string GetValue()
        {
            if (DataContext is ICSharpCode.WpfDesign.PropertyGrid.PropertyNode node)
            {
                return node.Value?.ToString();
            }
            else if (DataContext is PropertyEditorControl valueNode)
            {
                return valueNode.Value?.ToString();
            }


            throw new ArgumentNullException();
        }


        /// <summary>
        /// Mirrors GetValue: the string replaces the value of the same DataContext object it was
        /// read from.
        /// </summary>
        private void SetValue(string value)
        {
            if (DataContext is ICSharpCode.WpfDesign.PropertyGrid.PropertyNode node)
            {
                node.Value = value;
                return;
            }
            else if (DataContext is PropertyEditorControl valueNode)
            {
                valueNode.Value = value;
                return;
            }


            throw new ArgumentNullException();


        }


        private void BasicPropertyEditorControl_Click(object sender, RoutedEventArgs e)
        {
            Nullable<bool> dialogResult;

            var dlg = new TextEditDialog();


            dlg.Text = GetValue();

            dialogResult = dlg.ShowDialog();

            // Process dialog box dialogResult



            if (dialogResult == true)
            {
                // User accepted dialog box

                SetValue(dlg.Text);
            }

        }

    }
}
