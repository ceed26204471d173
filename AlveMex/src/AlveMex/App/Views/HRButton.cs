/*
 * A button that keeps its chosen background color in a field, so its press handlers can show
 * orange while pressed and then restore that color.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App.Views
{
    class HRButton : ExtendedButton
    {
        public HRButton()
        {
        }
        private Color _pressedColor = Color.Orange;
        private Color _normalBackgroundColor;
        /// <summary>
        /// Hides the base property, so the getter still returns the stored color while orange is
        /// displayed.
        /// </summary>
        public new Color BackgroundColor
        {
            get => _normalBackgroundColor;
            set {
                _normalBackgroundColor = value;
                base.BackgroundColor = value;
            }
        }

        private void OnCanceled() {
            base.BackgroundColor = _normalBackgroundColor;
        }
        private void OnReleased() {
            base.BackgroundColor = _normalBackgroundColor;
        }
        private void OnPressed() {
            base.BackgroundColor = _pressedColor;
        }
    }
}
