using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Internals;
using System.ComponentModel;

namespace Xamarin.Forms.Extended
{
	/// <summary>
	/// ExtendedImageButton - a Button with an Image as content
	/// Allows setting ImageColor as well as the ButtonType, IsChecked state and RepeatInterval
	/// </summary>
	public class ExtendedImageButton : ImageButton, IExtendedButtonElement
    {
        //  Define Bindable Properties - values set in Xaml or directly by the programmer

        public static readonly BindableProperty ImageColorProperty = BindableProperty.Create(propertyName: "ImageColor", returnType: typeof(Color), declaringType: typeof(ExtendedImageButton), defaultValue: Color.Default, defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// The toggle, button-type and repeat properties are shared with ExtendedButtonElement
        /// rather than created here, so their defaults and change handling live there.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = ExtendedButtonElement.IsCheckedProperty;
        public static readonly BindableProperty ButtonTypeProperty = ExtendedButtonElement.ButtonTypeProperty;
        public static readonly BindableProperty RepeatIntervalProperty = ExtendedButtonElement.RepeatIntervalProperty;
        /// <summary>
        /// Declared with the ExtendedFileImageSource type, so it holds only that source type and
        /// not any ImageSource.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(propertyName: "Source", returnType: typeof(ExtendedFileImageSource), declaringType: typeof(ExtendedImageButton), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Created once in the constructor and never replaced, so every Send method routes through
        /// the same manager.
        /// </summary>
        internal ExtendedButtonElement Manager { get; }

        public ExtendedImageButton()
		{
		    // The button is passed twice, once as the bindable element and once as the target for
		    // the PropagateUp callbacks.
		    Manager = new ExtendedButtonElement(this, this);
        }

        /// <summary>
        /// This property has a value of either:
        ///
        /// * ButtonTypes.Standard indicates that the ExtendedImageButton behaves like a normal (unchanging) button
        /// * ButtonTypes.Toggle indicates that the ExtendedImageButton behaves like a true/false (checkmark) button
        ///
        /// </summary>
        public ButtonType ButtonType
        {
            get { return (ButtonType)GetValue(ButtonTypeProperty); }
            set { SetValue(ButtonTypeProperty, value); }
        }


        /// <summary>
        /// This property sets the Tint value for the ExtendedImageButton
        /// It can be set in XAML as per
        ///
        /// <code>
        ///<xef:ExtendedImageButton x:Name="FilterButton" Source="ic_filter.png" ButtonType="Standard">
        ///    <xef:ExtendedImageButton.ImageColor>
        ///        <OnPlatform x:TypeArguments="Color">
        ///            <On Platform="Android, UWP" Value="Black"/>
        ///            <On Platform="iOS" Value="Blue"/>
        ///        </OnPlatform>
        ///    </xef:ExtendedImageButton.ImageColor>
        ///</xef:ExtendedImageButton>
        ///</code>
        /// </summary>
        public Color ImageColor
		{
			get { return (Color)GetValue(ImageColorProperty); }
			set { SetValue(ImageColorProperty, value); }
		}

	    public bool IsChecked
	    {
	        get { return (bool)GetValue(IsCheckedProperty); }
	        set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// A plain property, not bindable, so it cannot be set through a binding or a style.
        /// </summary>
        public Func<Task> RepeatFunction { get; set; }


        public int RepeatInterval
	    {
	        get { return (int)GetValue(RepeatIntervalProperty); }
	        set { SetValue(RepeatIntervalProperty, value); }
	    }

        public ExtendedFileImageSource Source
        {
            get { return (ExtendedFileImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// This event may be triggered regardless of the current Enabled state of the ExtendedImageButton.
        /// </summary>
        public event EventHandler Canceled;

        /// <summary>
        /// This event might only appear if the ExtendedImageButton is in ToggleMode
        /// It is triggered when the ExtendedImageButton is "Checked"
        /// </summary>
        public event EventHandler Checked;

        /// <summary>
        /// This event might only appear if the ExtendedImageButton is in ToggleMode
        /// It is triggered when the ExtendedImageButton is "Unchecked"
        /// </summary>
        public event EventHandler Unchecked;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendCanceled()
        {
            Manager.ElementCanceled();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendClicked()
        {
            // While a repeat is running, the release click is dropped, so a held repeat does not
            // also fire a final Clicked.
            if (!Manager.IsRepeating)
            {
                // The base call runs first so the standard Clicked and Command fire before the
                // manager handles toggle state.
                base.SendClicked();
                Manager.ElementClicked();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendPressed()
        {
            base.SendPressed();
            Manager.ElementPressed();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendReleased()
        {
            base.SendReleased();
            Manager.ElementReleased();
        }

        /// <summary>
        /// These are called back by the manager to raise the public events with this button as the
        /// sender.
        /// </summary>
        public void PropagateUpCanceled()
        {
            Canceled?.Invoke(this, EventArgs.Empty);
        }

        public void PropagateUpChecked()
        {
            Checked?.Invoke(this, EventArgs.Empty);
        }

        public void PropagateUpUnchecked()
        {
            Unchecked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Measuring is handed to OnSizeRequest with the same constraints, so the size does not
        /// come from ImageButton's own measure.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return this.OnSizeRequest(widthConstraint, heightConstraint);
        }
    }
}
