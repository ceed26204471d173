// Stand-in for AvalonEdit (ICSharpCode.AvalonEdit.Search): F3 / Ctrl+F find the next occurrence of the selected text.
using System;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Search
{
    public class SearchPanel
    {
        readonly TextArea textArea;
        string searchText;

        SearchPanel(TextArea textArea)
        {
            this.textArea = textArea;
            textArea.PreviewKeyDown += OnKeyDown;
        }

        public static SearchPanel Install(TextArea textArea) => new SearchPanel(textArea);

        void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F3 || e.Key == Key.F && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (textArea.SelectionLength > 0)
                    searchText = textArea.SelectedText;
                e.Handled = FindNext();
            }
        }

        public bool FindNext()
        {
            if (string.IsNullOrEmpty(searchText))
                return false;
            var text = textArea.Text;
            var index = text.IndexOf(searchText, textArea.SelectionStart + textArea.SelectionLength, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
                index = text.IndexOf(searchText, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
                return false;
            textArea.Select(index, searchText.Length);
            return true;
        }
    }
}
