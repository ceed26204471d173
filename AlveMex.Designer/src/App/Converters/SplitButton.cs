/*
 * A content control with a Title and a templated button plus drop-down menu, reporting clicks
 * through two handler lists. The main button and the folder menu item run the Confirmed handlers,
 * stored in addFolder. The file menu item runs the Cancelled handlers, stored in addFile. Both
 * menu items also uncheck the template's toggle button, which OnApplyTemplate must have found
 * first. Handlers are added and removed through explicit methods rather than events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace App.Converters
{
    public sealed class SplitButton : ContentControl
    {
        /// <summary>
        /// Overriding DefaultStyleKey makes WPF apply the default style keyed by SplitButton, whose
        /// template supplies the PART_ names looked up in OnApplyTemplate.
        /// </summary>
        static SplitButton()
        {
            TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(SplitButton), new PropertyMetadata());

            // REF: https://docs.microsoft.com/en-us/dotnet/api/system.windows.frameworkelement.defaultstylekey#System_Windows_FrameworkElement_DefaultStyleKey
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton), new FrameworkPropertyMetadata(typeof(SplitButton)));
        }
        public SplitButton()
        {
        }

        private EventHandler addFolder;
        /// <summary>
        /// Retries until CompareExchange swaps in the combined delegate against an unchanged
        /// snapshot, so concurrent adds or removes are not lost.
        /// </summary>
        public void AddConfirmedHandler(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.addFolder;
            do
            {
                handler2 = handler;
                EventHandler value2 = (EventHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.addFolder, value2, handler2);
            } while (handler != handler2);
        }
        /// <summary>
        /// Delegate.Remove drops the last matching occurrence of the handler; a handler never added
        /// leaves the list as it is.
        /// </summary>
        public void RemoveConfirmedHandler(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.addFolder;
            do
            {
                handler2 = handler;
                EventHandler value2 = (EventHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange(ref this.addFolder, value2, handler2);
            } while (handler != handler2);
        }
        private EventHandler addFile;
        /// <summary>
        /// Same lock-free pattern as the Confirmed methods, but applied to addFile.
        /// </summary>
        public void AddCancelledHandler(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.addFile;
            do
            {
                handler2 = handler;
                EventHandler value2 = (EventHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange(ref this.addFile, value2, handler2);
            } while (handler != handler2);
        }
        public void RemoveCancelledHandler(EventHandler value)
        {
            EventHandler handler2;
            EventHandler handler = this.addFile;
            do
            {
                handler2 = handler;
                EventHandler value2 = (EventHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange(ref this.addFile, value2, handler2);
            } while (handler != handler2);
        }

        public static readonly DependencyProperty TitleProperty;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (GetTemplateChild("PART_AddFileButton") is Button AddFileButton)
                AddFileButton.Click += AddFileButton_Click;

            if (GetTemplateChild("PART_AddFolderMenuItem") is MenuItem AddFolderMenuItem)
                AddFolderMenuItem.Click += AddFolderMenuItem_Click;

            if (GetTemplateChild("PART_AddFileMenuItem") is MenuItem AddFileMenuItem)
                AddFileMenuItem.Click += AddFileMenuItem_Click;

            // Kept in a field, unlike the other parts, because the menu item handlers need it
            // later; it is null if the template lacks it.
            m_toggleButton = GetTemplateChild("PART_ToggleButton") as ToggleButton;
        }

        private ToggleButton m_toggleButton = null;

        private void AddFileMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OnCancelled(EventArgs.Empty);
            // Cancelled handlers run before the toggle is unchecked, so they still see it checked.
            m_toggleButton.IsChecked = false;
        }

        private void AddFolderMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OnConfirmed(EventArgs.Empty);
            m_toggleButton.IsChecked = false;
        }

        /// <summary>
        /// Unlike the menu items, the main button leaves the toggle button alone.
        /// </summary>
        private void AddFileButton_Click(object sender, RoutedEventArgs e)
        {
            OnConfirmed(EventArgs.Empty);
        }

        /// <summary>
        /// The handler fields stay null until something is added; the sender is always this
        /// control.
        /// </summary>
        protected void OnConfirmed(EventArgs e) { addFolder?.Invoke(this, e); }
        protected void OnCancelled(EventArgs e) { addFile?.Invoke(this, e); }
    }
}
