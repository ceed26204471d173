/*
 * A templated text-and-button control whose template's PART_Button click is raised again as this
 * control's own Click event, with the same event arguments. Text and IsReadOnly are plain
 * dependency properties for the template to bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlveMex.Designer
{
    public class ButtonEdit : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ButtonEdit), new PropertyMetadata(null));
        /// <summary>
        /// Defaults to true, so the text is read-only unless the caller turns it off.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ButtonEdit), new PropertyMetadata(true));

        public event RoutedEventHandler Click;


        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }


        static ButtonEdit()
        {
            // Ties the control to the default style keyed by its own type, where the template is
            // found.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonEdit), new FrameworkPropertyMetadata(typeof(ButtonEdit)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain a Button named PART_Button. Otherwise `as` yields null and
            // the subscription throws.
            Button button = GetTemplateChild("PART_Button") as Button;
            button.Click += HandleButtonClick;

        }

        protected virtual void OnClick(RoutedEventArgs e)
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null call.
            var rea = Click;
            if (rea != null)
                rea(this, e);
        }

        private void HandleButtonClick(object sender, RoutedEventArgs e)
        {
            OnClick(e);
        }
    }

}
