/*
 * Modal dialog window with a primary button and an optional secondary button. Its properties pass
 * straight through to the named parts from the XAML. Each button's click sets DialogResult, which
 * closes a window opened with ShowDialog and returns true for the primary button or false for the
 * secondary one.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AlveMex.Dialogs
{
    /// <summary>
    /// Interaction logic for ContentDialog.xaml
    /// </summary>
    public partial class ContentDialog : Window
    {
        public ContentDialog()
        {
            InitializeComponent();
        }

        public Object PrimaryButtonText
        {
            get { return this.PrimaryButton.Content; }
            set { this.PrimaryButton.Content = value; }
        }

        /// <summary>
        /// Visibility stands in for being enabled. False collapses the secondary button so it takes
        /// no layout space. The getter reports true only while the button is Visible, so a Hidden
        /// button also reads as false.
        /// </summary>
        public Boolean IsSecondaryButtonEnabled
        {
            get { return this.SecondaryButton.Visibility == Visibility.Visible; }
            set { this.SecondaryButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Object SecondaryButtonText
        {
            get { return this.SecondaryButton.Content; }
            set { this.SecondaryButton.Content = value; }
        }

        /// <summary>
        /// Reads and writes the ContentHost presenter, so the caller's content goes inside the
        /// dialog layout from the XAML and the button area stays in place.
        /// </summary>
        public Object Content
        {
            get { return this.ContentHost.Content; }
            set { this.ContentHost.Content = value; }
        }

        private void PrimaryButton_Click(Object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void SecondaryButton_Click(Object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
