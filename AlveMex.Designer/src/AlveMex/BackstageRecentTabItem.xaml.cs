/*
 * Lists recent files from a shared static entry collection and, when an entry's button is clicked,
 * raises an event with that entry's path so a subscriber can act on it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AlveMex.Controls;

namespace AlveMex
{
    public partial class BackstageRecentTabItem : System.Windows.Controls.UserControl
    {
        private AppViewModel ViewModel => (AppViewModel)DataContext;

        public event EventHandler<string> RecentFileClicked;

        public BackstageRecentTabItem()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the named list box.
            RecentFilesListBox.ItemsSource = global::App.Converters.RecentFileList.Entries;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button elem)
            {
                // Each button's DataContext is its list entry; a non-RecentFileEntry entry makes this
                // cast throw.
                var item = (global::App.Converters.RecentFileEntry)elem.DataContext;
                // With no subscribers the click has no effect.
                RecentFileClicked?.Invoke(this, item.Path);
            }
        }
    }
}
