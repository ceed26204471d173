/*
 * A combo box whose template may supply a refresh button and an inner combo box. Clicking the
 * button raises ActionRequested, while the inner box's SelectionChanged is only marked handled.
 * ShowProgressBar is a dependency property, false by default, that the template can bind to.
 */
namespace App.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public sealed class LoadingComboBox : ComboBox
    {
        /// <summary>
        /// Overriding DefaultStyleKey makes WPF apply the default style keyed by this type, and
        /// that style's template supplies the PART_ elements looked up in OnApplyTemplate.
        /// </summary>
        static LoadingComboBox()
        {
            ShowProgressBarProperty = DependencyProperty.Register(nameof(ShowProgressBar), typeof(Boolean), typeof(LoadingComboBox), new PropertyMetadata(false));

            // REF: https://docs.microsoft.com/en-us/dotnet/api/system.windows.frameworkelement.defaultstylekey#System_Windows_FrameworkElement_DefaultStyleKey
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingComboBox), new FrameworkPropertyMetadata(typeof(LoadingComboBox)));
        }
        public LoadingComboBox()
        {
        }

        private EventHandler refresh;
        public event EventHandler ActionRequested
        {
            add
            {
                // Lock-free subscription: take a snapshot of the handler list, combine it with the
                // new handler, and store the result with CompareExchange only if the field still
                // holds the snapshot. If another thread changed the field meanwhile, retry from
                // the value CompareExchange returned.
                EventHandler handler2;
                EventHandler handler = this.refresh;
                do
                {
                    handler2 = handler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.refresh, value2, handler2);
                } while (handler != handler2);
            }
            remove
            {
                // Same retry loop as add, but using Delegate.Remove; removing a handler that was
                // never added leaves the list unchanged.
                EventHandler handler2;
                EventHandler handler = this.refresh;
                do
                {
                    handler2 = handler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.refresh, value2, handler2);
                } while (handler != handler2);
            }
        }

        public static readonly DependencyProperty ShowProgressBarProperty;
        public Boolean ShowProgressBar
        {
            get => (Boolean)GetValue(ShowProgressBarProperty);
            set => SetValue(ShowProgressBarProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts missing from the template are skipped silently.
            if (GetTemplateChild("PART_RefreshButton") is Button RefreshButton)
                RefreshButton.Click += RefreshButton_Click;

            if (GetTemplateChild("PART_PathComboBox") is ComboBox PathComboBox)
                PathComboBox.SelectionChanged += RefreshButton_Click;
        }

        /// <summary>
        /// Two overloads share one name. The delegate type of each subscription picks which one is
        /// bound. The template binds the inner SelectedItem to this control's, so this control
        /// raises its own SelectionChanged; the inner event stops here so each selection is seen once.
        /// </summary>
        private void RefreshButton_Click(Object sender, SelectionChangedEventArgs e) => e.Handled = true;
        private void RefreshButton_Click(Object sender, RoutedEventArgs e) => OnActionRequested(EventArgs.Empty);

        /// <summary>
        /// The field is null when no handlers are subscribed, and then nothing is raised; the
        /// sender is always this control.
        /// </summary>
        protected void OnActionRequested(EventArgs e) { refresh?.Invoke(this, e); }
    }
}
