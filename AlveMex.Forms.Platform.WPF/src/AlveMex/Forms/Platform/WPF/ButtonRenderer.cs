/*
 * Renders an ExtendedButton as a WPF ButtonWithBorderRadius whose content is an IconAndTextControl
 * holding the icon and text. OnElementChanged creates the native button and its content once and
 * wires the click and mouse handlers. It then pushes every property through the Update methods.
 * OnElementPropertyChanged afterwards reruns only the Update method matching the changed property.
 * Mouse down, mouse up and click are turned into the element's pressed, released, canceled and
 * clicked events, which share the _isPressed flag. The assembly attribute registers this renderer
 * for ExtendedButton.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using AlveMex.Controls.WPF;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.WPF;
using Button = Xamarin.Forms.Button;
using Color = Xamarin.Forms.Color;
using FontFamilyConverter = System.Windows.Media.FontFamilyConverter;
using FontWeight = System.Windows.FontWeight;
using VisualElement = Xamarin.Forms.VisualElement;

[assembly: ExportRenderer(typeof(ExtendedButton), typeof(AlveMex.Forms.Platform.WPF.ButtonRenderer))]

namespace AlveMex.Forms.Platform.WPF
{
#pragma warning disable CS0612
    public class ButtonRenderer : ViewRenderer<ExtendedButton, ButtonWithBorderRadius>
    {
        /// <summary>
        /// Set on left-button down and cleared by the click handler. Mouse-up sends Released only
        /// while it is still set, so a release already sent by the click handler is not repeated.
        /// </summary>
        bool _isPressed;
        /// <summary>
        /// Created once and kept as the button's content across later element changes.
        /// </summary>
        IconAndTextControl _iconAndTextControl;
        /// <summary>
        /// Backs PreventGestureBubbling and starts as true.
        /// </summary>
        bool _preventGestureBubbling = true;

#pragma warning disable CS0612
        public ButtonRenderer()
        {
        }

        /// <summary>
        /// Updates the <see cref="ViewRenderer.Background"/> properties
        /// </summary>
        protected override void UpdateBackground()
        {
            // This is overriden to prevent resetting the background of the control, which is the button's borderbackground
        }

        protected override void UpdateBackgroundColor()
        {
            // This is overriden to prevent resetting the background of the control, which is the button's borderbackground
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ExtendedButton> e)
        {
            base.OnElementChanged(e);

            // Nothing is done when the element is detached (NewElement is null).
            if (e.NewElement != null)
            {
                if (_iconAndTextControl == null)
                {
                    _iconAndTextControl = new IconAndTextControl();
                }

                // The native button is created only once per renderer, so the Click handler and
                // gesture handlers are attached only once even if the element changes again.
                if (Control == null)
                {
                    var button = new ButtonWithBorderRadius();
                    // The border starts at zero thickness; UpdateBorderWidth below applies the
                    // element's real value.
                    button.BorderThickness = new Thickness(0);
                    button.Click += Button_Click;
                    button.Content = _iconAndTextControl;

                    // SetNativeControl makes the button available as Control, which SetupGestures
                    // and every Update method below dereference, so it must run first.
                    SetNativeControl(button);

                    // Handle all mouse events
                    SetupGestures();
                }

                // The initial push of all properties runs between BeginUpdate and EndUpdate on the
                // content control, so EndUpdate must stay after the last Update call.
                _iconAndTextControl.BeginUpdate();
                UpdateTextDecorations();

                UpdateControlBackground();
                UpdateBorderColor();
                UpdateTextColor();
                UpdateFontFamily();
                UpdateFontSize();
                UpdateFontStyle();
                UpdateFontWeight();
                UpdateHorizontalContentOptions();
                UpdateVerticalContentOptions();
                UpdateBorderWidth();
                UpdateCornerRadius();
                UpdatePadding();
                UpdateShowIconAsMonochrome();
                UpdateIconText();
                UpdateIconSize();
                UpdateText();
                UpdateIconPosition();
                UpdateIconSpacing();

                _iconAndTextControl.EndUpdate();
            }
        }

        /// <summary>
        /// Each change reruns only the Update method for the matching property; a property not
        /// matched here leaves the native control unchanged.
        /// </summary>
        protected override void OnElementPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Background color goes to UpdateControlBackground, because UpdateBackground and
            // UpdateBackgroundColor are overridden to do nothing.
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
            {
                UpdateControlBackground();
            }
            else if (e.PropertyName == Button.BorderColorProperty.PropertyName)
            {
                UpdateBorderColor();
            }
            else if (e.PropertyName == Button.BorderWidthProperty.PropertyName)
            {
                UpdateBorderWidth();
            }
            else if (e.PropertyName == ExtendedButton.IconPositionProperty.PropertyName)
            {
                UpdateIconPosition();
            }
            else if (e.PropertyName == ExtendedButton.IconSpacingProperty.PropertyName)
            {
                UpdateIconSpacing();
            }
            else if (e.PropertyName == Button.CornerRadiusProperty.PropertyName)
            {
                UpdateCornerRadius();
            }
            else if (e.PropertyName == ExtendedButton.FontFamilyProperty.PropertyName)
            {
                UpdateFontFamily();
            }
            else if (e.PropertyName == ExtendedButton.FontSizeProperty.PropertyName)
            {
                UpdateFontSize();
            }
            else if (e.PropertyName == ExtendedButton.FontStyleProperty.PropertyName)
            {
                UpdateFontStyle();
            }
            else if (e.PropertyName == ExtendedButton.FontWeightProperty.PropertyName)
            {
                UpdateFontWeight();
            }
            else if (e.PropertyName == ExtendedButton.HorizontalContentAlignmentProperty.PropertyName)
            {
                UpdateHorizontalContentOptions();
            }
            else if (e.PropertyName == ExtendedButton.IconProperty.PropertyName)
            {
                UpdateIconText();
            }
            else if (e.PropertyName == ExtendedButton.IconSizeProperty.PropertyName)
            {
                UpdateIconSize();
            }
            else if (e.PropertyName == ExtendedButton.PaddingProperty.PropertyName)
            {
                UpdatePadding();
            }
            else if (e.PropertyName == ExtendedButton.TextProperty.PropertyName)
            {
                UpdateText();
            }
            else if (e.PropertyName == ExtendedButton.TextColorProperty.PropertyName)
            {
                UpdateTextColor();
            }
            else if (e.PropertyName == ExtendedButton.ShowIconAsMonochromeProperty.PropertyName)
            {
                UpdateShowIconAsMonochrome();
            }
            else if (e.PropertyName == ExtendedButton.VerticalContentAlignmentProperty.PropertyName)
            {
                UpdateVerticalContentOptions();
            }
            else if (e.PropertyName == ExtendedButton.TextDecorationsProperty.PropertyName)
            {
                UpdateTextDecorations();
            }
        }

        /// <summary>
        /// Bubbling mouse pointer events prevents some platform behaviours like dragging windows, however disable it for backwards compatibility
        /// </summary>
        protected override bool PreventGestureBubbling
        {
            set => _preventGestureBubbling = value;
            get => _preventGestureBubbling;
        }

        /// <summary>
        /// On each click, Released is sent before Clicked.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _isPressed = false;
            Element.SendReleased();
            Element.SendClicked();
        }

        private void UpdateControlBackground()
        {
            Control.Background = Element.BackgroundColor.ToBrush();
        }

        private void UpdateBorderColor()
        {
            // A Default border color becomes a transparent brush instead of being converted
            // directly.
            Control.BorderBrush = Element.BorderColor != Color.Default ? Element.BorderColor.ToBrush() : Color.Transparent.ToBrush();
        }

        private void UpdateCornerRadius()
        {
            // The CornerRadius property's default value maps to a zero radius. Any other value,
            // for example 5, gives a uniform radius of 5 on all four corners.
            Control.CornerRadius = Element.CornerRadius == (int)Button.CornerRadiusProperty.DefaultValue ? new CornerRadius(0) : new CornerRadius(Element.CornerRadius);
        }

        private void UpdateBorderWidth()
        {
            // Same pattern as the corner radius: the property's default width gives no border, and
            // any other value, e.g. 2, becomes a uniform thickness of 2.
            Control.BorderThickness = Element.BorderWidth == (double)Button.BorderWidthProperty.DefaultValue ? new Thickness(0) : new Thickness(Element.BorderWidth);
        }

        private void UpdateIconSpacing()
        {
            _iconAndTextControl.Spacing = Element.IconSpacing;
        }

        private void UpdateIconPosition()
        {
            _iconAndTextControl.IconPosition = Element.IconPosition;
        }

        private void UpdateIconText()
        {
            // Through the null-conditional, a missing element clears the icon instead of throwing.
            _iconAndTextControl.Icon = Element?.Icon;
        }

        private void UpdateIconSize()
        {
            _iconAndTextControl.IconSize = Element.IconSize;
        }

        private void UpdateFontFamily()
        {
            // The font family is applied through FontExtensions rather than assigned to the
            // control directly.
            FontExtensions.SetFontFamily(Control, Element.FontFamily);
        }

        private void UpdateFontSize()
        {
            Control.FontSize = Element.FontSize;
        }

        private void UpdateFontStyle()
        {
            Control.FontStyle = FontExtensions.ToWindowsFontStyle(Element.FontStyle);
        }

        private void UpdateFontWeight()
        {
            Control.FontWeight = FontExtensions.ToWindowsFontWeight(Element.FontWeight);
        }

        private void UpdateText()
        {
            _iconAndTextControl.Text = Element.Text;
        }

        private void UpdateTextColor()
        {
            Control.Foreground = Element.TextColor.ToBrush();
        }

        private void UpdateTextDecorations()
        {
            _iconAndTextControl.TextDecorations = TextExtensions.ToWindowsTextDecorations(Element.TextDecorations);
        }

        private void UpdatePadding()
        {
            Control.Padding = Element.Padding.ToWindows();
        }

        private void UpdateShowIconAsMonochrome()
        {
            _iconAndTextControl.ShowIconAsMonochrome = Element.ShowIconAsMonochrome;
        }

        private void UpdateVerticalContentOptions()
        {
            Control.VerticalContentAlignment = Element.VerticalContentAlignment.ToVerticalAlignment();
        }

        private void UpdateHorizontalContentOptions()
        {
            Control.HorizontalContentAlignment = Element.HorizontalContentAlignment.ToHorizontalAlignment();
        }

        private void SetupGestures()
        {
            // Passing true for handledEventsToo makes these handlers run even when the Button's
            // own click handling has already marked the mouse events as handled.
            Control.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
            Control.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonUp), true);
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isPressed = true;
            // A press that arrives after the element is detached is ignored.
            Element?.SendPressed();
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var control = Control;
            // The release is dropped unless both the native control and the element still exist.
            if (control == null || Element == null)
            {
                return;
            }

            // The position is relative to the button's top-left corner, so the button's bounds run
            // from 0 to ActualWidth and from 0 to ActualHeight.
            var pos = e.GetPosition(control);
            if (control == null)
            {
                return;
            }

            // A release outside the button's bounds cancels the press. For a 100x30 button, a
            // release at (120, 10) has X > ActualWidth, so Canceled is sent instead of Released.
            if (pos.X < 0 || pos.Y < 0 || pos.X > control.ActualWidth || pos.Y > control.ActualHeight)
            {
                Element.SendCanceled();
                return;
            }

            // Released is sent only for a press this renderer recorded that the click handler has
            // not already completed.
            if (_isPressed)
            {
                Element.SendReleased();
            }
        }
    }
}
