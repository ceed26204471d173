// Stand-in for DotNetKit.Wpf.AutoCompleteComboBox: an editable ComboBox whose drop-down lists only the items whose text contains what was typed.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DotNetKit.Windows.Controls
{
    public class AutoCompleteComboBox : ComboBox
    {
        bool filtering;

        public AutoCompleteComboBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnEditorTextChanged));
        }

        void OnEditorTextChanged(object sender, TextChangedEventArgs e)
        {
            if (filtering || SelectedItem != null && GetItemText(SelectedItem) == Text)
                return;
            filtering = true;
            try
            {
                var text = Text ?? string.Empty;
                var view = CollectionViewSource.GetDefaultView(ItemsSource ?? Items);
                if (view != null)
                    view.Filter = text.Length == 0 ? null : item => GetItemText(item).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
                if (IsKeyboardFocusWithin && text.Length > 0 && !Items.IsEmpty)
                    IsDropDownOpen = true;
            }
            finally
            {
                filtering = false;
            }
        }

        string GetItemText(object item)
        {
            if (item == null)
                return string.Empty;
            if (!string.IsNullOrEmpty(DisplayMemberPath))
            {
                var property = TypeDescriptor.GetProperties(item).Find(DisplayMemberPath, false);
                if (property != null)
                    return Convert.ToString(property.GetValue(item)) ?? string.Empty;
            }
            return item.ToString() ?? string.Empty;
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            var view = CollectionViewSource.GetDefaultView(ItemsSource ?? Items);
            if (view != null && view.Filter != null && SelectedItem != null)
                view.Filter = null;
        }
    }
}
