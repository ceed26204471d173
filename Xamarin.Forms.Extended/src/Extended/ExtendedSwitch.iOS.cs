/*
 * A Switch that raises Checked or Unchecked when the renderer reports a new toggle state.
 */
using System;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Extended
{
    public class ExtendedSwitch : Switch, IElementController
    {
        public event EventHandler Checked;
        public event EventHandler Unchecked;

        /// <summary>
        /// Renderer writes to IsToggled go through SetIsToggledFromRenderer so the events fire;
        /// writes to other properties go to the base handling.
        /// </summary>
        void IElementController.SetValueFromRenderer(BindableProperty property, object value)
        {
            if (property == IsToggledProperty && value is bool) SetIsToggledFromRenderer((bool) value);
            else base.SetValueFromRenderer(property, value);
        }

        public void SetIsToggledFromRenderer(bool value)
        {
            // The events fire only on a real change, so repeating the same state raises nothing.
            if (IsToggled != value)
            {
                SetValueFromRenderer(IsToggledProperty, value);
                IsToggled = value;
                if (IsToggled)
                {
                    Checked?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    Unchecked?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
