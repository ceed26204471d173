/*
 * Edits a TriggersCollection in the WPF designer's property grid. A list surface holds the
 * triggers, and the grid beside it shows whichever design items are selected there. Buttons remove
 * the selection or move it up or down. The add handlers put a new trigger of a fixed type on the
 * surface and then close the type-choice popup.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Converters {
    [global::ICSharpCode.WpfDesign.PropertyGrid.TypeEditorAttribute(typeof(global::AlveMex.Controls.TriggersCollection))]
    public sealed partial class TriggersCollectionEditor : UserControl {
        public TriggersCollectionEditor() {
            // InitializeComponent has to run before the handler is attached, because it is what
            // assigns Surface and PropertyGridView.
            InitializeComponent();
            // The grid beside the list edits the selected trigger.
            Surface.SelectionChanged += (s, e) => PropertyGridView.SelectedItems = System.Linq.Enumerable.Cast<global::ICSharpCode.WpfDesign.DesignItem>(Surface.SelectedItems);
        }

        /// <summary>
        /// The numbered action handlers map, in order, to removing the selection, moving it up and
        /// moving it down; how an empty selection is handled is left to Surface.
        /// </summary>
        private void OnFirstActionButtonClick(object sender, RoutedEventArgs e) {
            Surface.RemoveSelected();
        }

        private void OnSecondActionButtonClick(object sender, RoutedEventArgs e) {
            Surface.MoveUp();
        }

        private void OnThirdActionButtonClick(object sender, RoutedEventArgs e) {
            Surface.MoveDown();
        }

        private void OnAddDataTriggerClick(object sender, RoutedEventArgs e) {
            // The four add handlers differ only in the trigger type they pass to Surface.AddComponent.
            Surface.AddComponent(typeof(global::AlveMex.Data.DataTrigger));
            // The popup is closed only after AddComponent returns, so if AddComponent throws, the
            // popup stays open.
            Popup.IsOpen = false;
        }

        private void OnAddEventTriggerClick(object sender, RoutedEventArgs e) {
            Surface.AddComponent(typeof(global::AlveMex.Data.EventTrigger));
            Popup.IsOpen = false;
        }

        private void OnAddMultiDataTriggerClick(object sender, RoutedEventArgs e) {
            Surface.AddComponent(typeof(global::AlveMex.Data.MultiDataTrigger));
            Popup.IsOpen = false;
        }

        private void OnAddTriggerClick(object sender, RoutedEventArgs e) {
            Surface.AddComponent(typeof(global::AlveMex.Data.Trigger));
            Popup.IsOpen = false;
        }
    }
}
