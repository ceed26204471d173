/*
 * A ComboBox whose template adds a search button and an inner combo box. A click on
 * PART_SearchButton raises Search with empty arguments. SelectionChanged from PART_ComboBox is
 * stopped so that only this control's own selection change reaches listeners. ShowProgressBar,
 * false by default, is a plain dependency property for the template to bind.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AlveMex.Designer
{
    public class SearchBox : ComboBox
    {
        /// <summary>
        /// The inner template part, distinct from this control even though both are ComboBoxes.
        /// </summary>
        ComboBox comboBox;

        public static readonly DependencyProperty ShowProgressBarProperty = DependencyProperty.Register("ShowProgressBar", typeof(bool), typeof(SearchBox), new PropertyMetadata(false));

        public event EventHandler Search;

        public bool ShowProgressBar
        {
            get { return (bool)GetValue(ShowProgressBarProperty); }
            set { SetValue(ShowProgressBarProperty, value); }
        }

        static SearchBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBox), new FrameworkPropertyMetadata(typeof(SearchBox)));

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // PART_SearchButton and PART_ComboBox are both required; if either is missing, the
            // subscription that follows throws.
            Button button = GetTemplateChild("PART_SearchButton") as Button;
            button.Click += SearchButton_Click;

            comboBox = GetTemplateChild("PART_ComboBox") as ComboBox;
            comboBox.SelectionChanged += ComboBox_SelectionChanged;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The template binds the inner SelectedItem to this control's, so this control raises
            // its own SelectionChanged; the inner event stops here so each selection is seen once.
            e.Handled = true;
        }

        /// <summary>
        /// Search carries no text, so handlers read the query from this control's own properties.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            OnSearch(EventArgs.Empty);
        }

        protected virtual void OnSearch(EventArgs e)
        {
            EventHandler handler = Search;
            if (handler != null)
                handler(this, e);
        }
    }
}
