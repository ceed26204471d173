/*
 * Shows a Forms Switch as an AppCompat SwitchCompat and keeps IsToggled in step in both
 * directions. The renderer is the native check-change listener, and each native change is written
 * to IsToggled. The element's Toggled event sets Checked on the native switch. UpdateOnColor
 * rebuilds the thumb and track color state lists after each check change, OnColor change or
 * element change. Dispose unhooks the Toggled handler and the listener once.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using AndroidX.AppCompat.Widget;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using Switch = Xamarin.Forms.Switch;

namespace AlveMex.Forms.Platform.Android
{
	public class ExtendedSwitchRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<Switch, SwitchCompat>, CompoundButton.IOnCheckedChangeListener
	{
		/// <summary>
		/// Makes the cleanup in Dispose run only once, even if Dispose is called again.
		/// </summary>
		bool _disposed;

		/// <summary>
		/// Thumb color used for the unchecked, enabled state. UpdateOnColor picks the dark or light
		/// value from Color.IsDarkTheme.
		/// </summary>
		static readonly int lightthumbOffColor = Color.ParseColor("#FFF1F1F1");
		static readonly int darkThumbOffColor = Color.ParseColor("#FFBDBDBD");

		/// <summary>
		/// Initializes a new SwitchRenderer.
		/// </summary>
		public ExtendedSwitchRenderer(Context context) : base(context)
		{
			AutoPackage = false;
		}

		[Obsolete("This constructor is obsolete as of version 2.5. Please use SwitchRenderer(Context) instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ExtendedSwitchRenderer()
		{
			AutoPackage = false;
		}

		protected override void SetContentDescription()
		{
			base.SetContentDescription(false);
		}

		void CompoundButton.IOnCheckedChangeListener.OnCheckedChanged(CompoundButton buttonView, bool isChecked)
		{
			// Toggled then fires and HandleToggled sets Checked to the value it already has.
			Element.SetValueFromRenderer(Switch.IsToggledProperty, isChecked);
			UpdateOnColor();
		}

		///<inheritdoc />
		public override Xamarin.Forms.SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
		{
			var result = base.GetDesiredSize(widthConstraint, heightConstraint);

			// A zero requested width is replaced, so the switch is still drawn with a usable
			// width.
			if (result.Request.Width == 0) // An empty switch should still be drawn with some width. (see Bugzilla #29549)
			{
				// Ensure switch has natural width
				var minWidth = widthConstraint;
				if (widthConstraint <= 0)
				{
					// With no positive width constraint, the theme's SwitchMinWidth attribute,
					// converted to dp, is used. With a constraint of 200, both the requested and
					// minimum widths become 200 and the heights stay unchanged.
					minWidth = (int)Context.GetThemeAttributeDp(global::Android.Resource.Attribute.SwitchMinWidth);
				}

				result = new Xamarin.Forms.SizeRequest(new Size(minWidth, result.Request.Height),
					new Size(minWidth, result.Minimum.Height));
			}
			return result;
		}

		///<inheritdoc />
		protected override SwitchCompat CreateNativeControl()
		{
			return new SwitchCompat(Context);
		}

		protected override void Dispose(bool disposing)
		{
			// The _disposed flag makes unsubscribing happen only on the first disposing call. The
			// base Dispose still runs every time.
			if (disposing && !_disposed)
			{
				_disposed = true;

				if (Element != null)
				{
					Element.Toggled -= HandleToggled;
				}
				Control?.SetOnCheckedChangeListener(null);
			}

			base.Dispose(disposing);
		}

		///<inheritdoc />
		protected override void OnElementChanged(ElementChangedEventArgs<Switch> e)
		{
			base.OnElementChanged(e);

			if (e.OldElement != null)
			{
				e.OldElement.Toggled -= HandleToggled;
			}

			if (e.NewElement != null)
			{
				if (Control == null)
				{
					var toggle = CreateNativeControl();
					// The listener is attached only to a switch created here.
					toggle.SetOnCheckedChangeListener(this);
					SetNativeControl(toggle);
				}
				else
				{
					// A reused switch only has its enabled state refreshed from the new element.
					UpdateEnabled();
				}

				// The old element was unhooked above, so Toggled is handled only for the current
				// element.
				e.NewElement.Toggled += HandleToggled;
				// With the listener attached, a change here goes through OnCheckedChanged and
				// writes the same value back to IsToggled.
				Control.Checked = e.NewElement.IsToggled;
				UpdateOnColor();
			}
		}

		///<inheritdoc />
		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == Switch.OnColorProperty.PropertyName)
			{
				UpdateOnColor();
			}
		}

		void UpdateOnColor()
		{
			if (Element == null || Control == null)
			{
				return;
			}

			var thumbTintInactive = Xamarin.Forms.Color.IsDarkTheme ? darkThumbOffColor : lightthumbOffColor;

			// Android uses the first state spec that matches. A disabled switch therefore always
			// gets blue, even when checked; checked gets OnColor; and the empty spec catches every
			// other state.
			var thumbColorList = new global::Android.Content.Res.ColorStateList(new[]
			{
					new[]{-global::Android.Resource.Attribute.StateEnabled},
					new[]{global::Android.Resource.Attribute.StateChecked},
					new int[]{}
				},
				new int[] {
					(int)Xamarin.Forms.Color.Blue.ToAndroid(),
					(int)Element.OnColor.ToAndroid(),
					thumbTintInactive
			});

			// The track uses the same state order. Checked uses OnColor with its alpha multiplied
			// by 0.305, so an opaque OnColor ends up at about 30% opacity. Unchecked uses
			// Color.Foreground with the same alpha factor.
			var trackColorList = new global::Android.Content.Res.ColorStateList(new[]
			{
					new[] {-global::Android.Resource.Attribute.StateEnabled},
					new[] {global::Android.Resource.Attribute.StateChecked},
					new int[]{}
				},
				new int[] {
					(int)Xamarin.Forms.Color.Blue.ToAndroid(),
					(int)Element.OnColor.MultiplyAlpha(0.305).ToAndroid(),
					(int)Xamarin.Forms.Color.Foreground.MultiplyAlpha (0.305).ToAndroid()
			});

			//since the individual thumb/track states were restricted to certain alphas (either 0 or 100% for thumb and 30% and 100% for drawable)
			//we need to create those and set them to the switch for each state;
			//which view state maps to which color state is described here: https://developer.android.com/guide/topics/resources/color-list-resource

			// actually set the state colors
			Control.ThumbTintList = thumbColorList;
			// The thumb and track lists are set on every call, so the colors follow the current
			// theme and OnColor.
			Control.TrackTintList = trackColorList;
		}

		void HandleToggled(object sender, EventArgs e)
		{
			// Follows element-side changes to IsToggled, such as those made from code.
			Control.Checked = Element.IsToggled;
		}

		void UpdateEnabled()
		{
			Control.Enabled = Element.IsEnabled;
		}
	}
}
