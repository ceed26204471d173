/*
 * A titled content pane whose template supplies close, size and options parts. The close button
 * and the close menu item both raise CloseRequested, and the size menu item raises SizeRequested.
 * The pane itself neither closes nor resizes; its listeners do. After either menu item raises its
 * event, the options toggle is unchecked, while the close button leaves the toggle alone.
 * PART_CloseButton, PART_CloseMenuItem and PART_SizeMenuItem must exist or OnApplyTemplate throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AlveMex.Designer
{
    public class DockablePane : ContentControl
    {
        /// <summary>
        /// Set in OnApplyTemplate. If the template lacks PART_OptionsToggleButton it stays null,
        /// and the menu-item handlers throw after raising their events.
        /// </summary>
        ToggleButton OptionsToggleButton;

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DockablePane), new PropertyMetadata(null));

        public event EventHandler CloseRequested;
        public event EventHandler SizeRequested;


        static DockablePane()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DockablePane), new FrameworkPropertyMetadata(typeof(DockablePane)));
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Button button = GetTemplateChild("PART_CloseButton") as Button;
            button.Click += CloseButton_Click;

            MenuItem menuItem = GetTemplateChild("PART_CloseMenuItem") as MenuItem;
            menuItem.Click += CloseMenuItem_Click;

            menuItem = GetTemplateChild("PART_SizeMenuItem") as MenuItem;
            menuItem.Click += SizeMenuItem_Click;

            OptionsToggleButton = GetTemplateChild("PART_OptionsToggleButton") as ToggleButton;
        }

        private void SizeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised before the toggle is unchecked, so listeners still see it
            // checked.
            OnSizeRequested(EventArgs.Empty);
            OptionsToggleButton.IsChecked = false;

        }

        private void CloseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OnCloseRequested(EventArgs.Empty);
            OptionsToggleButton.IsChecked = false;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the menu-item path, this leaves the options toggle as it is.
            OnCloseRequested(EventArgs.Empty);
        }

        protected virtual void OnCloseRequested(EventArgs e)
        {
            // Copied to a local so the handler cannot become null between the check and the call.
            EventHandler handler = CloseRequested;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnSizeRequested(EventArgs e)
        {
            EventHandler handler = SizeRequested;
            if (handler != null)
                handler(this, e);
        }

    }
}
