/*
 * WPF-side support for a Xamarin.Forms app. The ExportRenderer attributes map ExtendedImage,
 * ColorWheel and Ellipse onto native WPF controls, and the rest are helpers. ImageSizeCache
 * measures bitmap pixel sizes once per Uri and lets callers share a measurement that is still
 * running. ThemeDictionaryBehavior swaps a theme dictionary in and out of an element's merged
 * resources through an attached property. MediaPlayerElement wraps MediaElement behind
 * IImageLayout, with manual playback and optional looping. The image and color-wheel renderers
 * build their native control for the first non-null element, then push element property changes
 * onto it.
 */
using System.ComponentModel;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.WPF;
using AlveMex.Controls;
using ListBox = System.Windows.Controls.ListBox;
using AlveMex.Controls.WPF;
using System.Collections.Concurrent;
using AlveMex.Forms.Platform.WPF;
using Size = Xamarin.Forms.Size;
using Stretch = System.Windows.Media.Stretch;

[assembly: ExportRenderer(typeof(ExtendedImage), typeof(ExtendedImageRenderer))]
[assembly: ExportRenderer(typeof(ColorWheel), typeof(ColorWheelRenderer))]
[assembly: ExportRenderer(typeof(Xamarin.Forms.Extended.Ellipse), typeof(EllipseShapeRenderer))]

internal sealed class MediaPlayerElement : System.Windows.Controls.MediaElement, IImageLayout
{
	/// <summary>
	/// When true, MediaEnded rewinds to zero and plays again, so the media loops. It is read and
	/// written through GetAutoReplay and SetAutoReplay.
	/// </summary>
	private bool _autoPlay;

	public MediaPlayerElement()
	{
		HorizontalAlignment = HorizontalAlignment.Stretch;
		VerticalAlignment = VerticalAlignment.Stretch;
		// With Manual loaded behavior the element does not start on its own when loaded; playback
		// begins only through Play, for example from PlaySource. Closing on unload releases the
		// media when the element leaves the tree.
		LoadedBehavior = MediaState.Manual;
		UnloadedBehavior = MediaState.Close;

		// Subscribers receive only the exception message, not the exception object.
		MediaFailed += (sender, e) => ErrorOccurred?.Invoke(this, e.ErrorException.Message);
		MediaEnded += (sender, e) =>
		{
			if (_autoPlay)
			{
				Position = TimeSpan.Zero;
				Play();
			}
		};
	}

	public bool GetAutoReplay()
	{
		return _autoPlay;
	}

	public void SetAutoReplay(bool value)
	{
		_autoPlay = value;
	}

	public event EventHandler<string> ErrorOccurred;

	bool IImageLayout.IsMuted { get => IsMuted; set => IsMuted = value; }
	int IImageLayout.NaturalVideoHeight => NaturalVideoHeight;
	int IImageLayout.NaturalVideoWidth => NaturalVideoWidth;

	System.Windows.Media.Stretch IImageLayout.Stretch { get => Stretch; set => Stretch = value; }

	HorizontalAlignment IImageLayout.HorizontalAlignment { get => HorizontalAlignment; set => HorizontalAlignment = value; }
	VerticalAlignment IImageLayout.VerticalAlignment { get => VerticalAlignment; set => VerticalAlignment = value; }

	void IImageLayout.Pause() => Pause();
	void IImageLayout.Play() => Play();

	/// <summary>
	/// Clearing Source after Stop releases the media, so a later Play has nothing to play until
	/// PlaySource sets a new Uri.
	/// </summary>
	void IImageLayout.Stop()
	{
		Stop();
		Source = null;
	}

	/// <summary>
	/// Only a MediaUriSource is accepted; any other IMediaSource fails the cast. The Uri string
	/// must be absolute, because new Uri on a relative string throws.
	/// </summary>
	public void PlaySource(IMediaSource source)
	{
		Source = new Uri(((Xamarin.Forms.Extended.MediaUriSource)source).Uri);
		Play();
	}
}

/// <summary>
/// Process-wide cache of image pixel sizes keyed by Uri. A second map holds measurements still in
/// progress, so callers asking for the same Uri can await one task.
/// </summary>
internal static class ImageSizeCache
{
	private static readonly ConcurrentDictionary<Uri, Size> _sizeCache = new ConcurrentDictionary<Uri, Size>();
	private static readonly ConcurrentDictionary<Uri, Task<Size>> InProgressCalls =
		new ConcurrentDictionary<Uri, Task<Size>>();

	/// <summary>
	/// OnLoad caching forces the whole bitmap to decode inside EndInit, and IgnoreImageCache skips
	/// any copy WPF already holds, so the size reflects the file as it is now. Any failure yields
	/// Size.Zero, which GetSizeAsync then caches like a real size. The method contains no await, so
	/// it runs to completion on the caller's thread and returns an already finished task.
	/// </summary>
	private static async Task<Size> GetImageSizeInternal(
		Uri file)
	{
		try
		{
			var source = new BitmapImage();
			source.BeginInit();
			source.UriSource = file;
			source.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
			source.CacheOption = BitmapCacheOption.OnLoad;
			source.EndInit();

			return new Size(source.PixelWidth, source.PixelHeight);
		}
		catch
		{
			return Size.Zero;
		}
	}

	/// <summary>
	/// ContainsSize and TryGetSize read only finished results; they never start a measurement.
	/// </summary>
	internal static bool ContainsSize(
		Uri file)
	{
		return _sizeCache.ContainsKey(file);
	}

	internal static bool TryGetSize(
		Uri file,
		out Size size)
	{
		return _sizeCache.TryGetValue(file, out size);
	}

	/// <summary>
	/// Warms the cache for a Uri and throws the size away; callers read it later with TryGetSize.
	/// </summary>
	internal static async Task PrefetchAsync(
		Uri file)
	{
		await GetSizeAsync(file);
	}

	/// <summary>
	/// A cached size returns at once. Otherwise an in-progress task for the Uri is reused, or a new
	/// one is started and registered. When it finishes, the entry moves from InProgressCalls to
	/// _sizeCache. TryAdd keeps the first size stored, so a second caller awaiting the same task
	/// adds nothing new.
	/// </summary>
	internal static async Task<Size> GetSizeAsync(
		Uri file)
	{
		if (!_sizeCache.TryGetValue(file, out var size))
		{
			if (!InProgressCalls.TryGetValue(file, out var task))
			{
				task = GetImageSizeInternal(file);
				InProgressCalls.TryAdd(file, task);
			}
			size = await task;
			InProgressCalls.TryRemove(file, out task);
			_sizeCache.TryAdd(file, size);
		}
		return size;
	}
}

/// <summary>
/// Attached property whose Uri names a theme dictionary. Setting it on a FrameworkElement loads
/// that dictionary into the element's resources and removes any theme added earlier.
/// </summary>
internal sealed class ThemeDictionaryBehavior : DependencyObject
{
	public static readonly DependencyProperty CurrentThemeDictionaryProperty =
		DependencyProperty.RegisterAttached("CurrentThemeDictionary", typeof(Uri), typeof(ThemeDictionaryBehavior),
			new UIPropertyMetadata(null, ThemeDictionaryChanged));

	internal static Uri GetCurrentThemeDictionary(DependencyObject d)
	{
		return (Uri)d.GetValue(CurrentThemeDictionaryProperty);
	}

	internal static void SetCurrentThemeDictionary(DependencyObject d, Uri value)
	{
		d.SetValue(CurrentThemeDictionaryProperty, value);
	}

	/// <summary>
	/// Targets that are not FrameworkElements are ignored, since only FrameworkElement exposes
	/// Resources.
	/// </summary>
	private static void ThemeDictionaryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is System.Windows.FrameworkElement)
		{
			ThemeDictionaryChanged(d as System.Windows.FrameworkElement, GetCurrentThemeDictionary(d));
		}
	}
	private static void ThemeDictionaryChanged(System.Windows.FrameworkElement d, Uri source)
	{
		if (d == null)
			return;

		ThemeResourceDictionary themeXaml = null;
		if (source != null)
		{
			themeXaml = new ThemeResourceDictionary();
			themeXaml.Source = source;                
			// Inserting at index 0 puts the theme first among the merged dictionaries. WPF
			// searches merged dictionaries from last to first, so any dictionary merged after it
			// overrides the keys the theme defines.
			d.Resources.MergedDictionaries.Insert(0, themeXaml);
		}
		// clean up old themes
		var toRemove = d.Resources.MergedDictionaries
			.OfType<ThemeResourceDictionary>().Select(trd => trd).ToList();
		// The list was copied with ToList, so removing items does not change the collection being
		// enumerated. Every ThemeResourceDictionary except the one just added is removed. When the
		// new Uri is null, themeXaml stays null and every theme is removed.
		foreach (var old in toRemove)
		{
			if (themeXaml != old)
				d.Resources.MergedDictionaries.Remove(old);
		}
	}
}

/// <summary>
/// Marker type that lets the behavior tell the dictionaries it added apart from other merged
/// dictionaries.
/// </summary>
internal sealed class ThemeResourceDictionary : System.Windows.ResourceDictionary
{
}

/// <summary>
/// ToggleButton that exposes its checked state as the dependency property IsOn and raises Toggled
/// on each check or uncheck. No indeterminate override is present, so that state raises no Toggled.
/// </summary>
internal sealed class BindableToggleButton : System.Windows.Controls.Primitives.ToggleButton
{
	public BindableToggleButton()
	{
		// Uses the style keyed by the ToggleButton type. Without this, the subclass would look up
		// a style under its own type.
		SetResourceReference(StyleProperty, typeof(System.Windows.Controls.Primitives.ToggleButton));
		// IsChecked is bound to this control's own IsOn. IsChecked binds two-way by default, so
		// clicks update IsOn and setting IsOn updates the check state.
		SetBinding(IsCheckedProperty, GetBinding(nameof(IsOn)));
	}

	public static readonly DependencyProperty IsOnProperty =
		DependencyProperty.Register("IsOn", typeof(bool), typeof(BindableToggleButton), new PropertyMetadata(false));

	public bool IsOn
	{
		get { return (bool)GetValue(IsOnProperty); }
		set { SetValue(IsOnProperty, value); }
	}

	public event RoutedEventHandler Toggled;

	/// <summary>
	/// Toggled fires after the base handling, so the Checked or Unchecked routed event has already
	/// been raised.
	/// </summary>
	protected override void OnChecked(RoutedEventArgs e)
	{
		base.OnChecked(e);
		OnIsCheckedChanged(e);
	}

	protected override void OnUnchecked(RoutedEventArgs e)
	{
		base.OnUnchecked(e);
		OnIsCheckedChanged(e);
	}

	private void OnIsCheckedChanged(RoutedEventArgs e)
	{
		Toggled?.Invoke(this, e);
	}

	private System.Windows.Data.Binding GetBinding(string name)
	{
		return new System.Windows.Data.Binding(name)
		{
			Source = this,
		};
	}
}

namespace Layout {
/// <summary>
/// Presenter that reports its rendered size as the ContainerArea of the Forms page held in its
/// DataContext.
/// </summary>
internal sealed class ContainerAreaPresenter : System.Windows.Controls.ContentPresenter
{
	double _lastWidth, _lastHeight;
	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		// Runs once when the template applies and again on every size change, so the page always
		// sees the current area.
		UpdateContainerArea(this);
		SizeChanged += (sender, e) =>
		{
				UpdateContainerArea(this);
		};
	}
	void UpdateContainerArea(System.Windows.Controls.ContentPresenter presenter)
	{
		// A zero width or height is skipped, so an unmeasured presenter never reports an empty
		// area. DataContext must be a Xamarin.Forms Page for the cast to succeed.
		if (presenter.ActualWidth > 0 && presenter.ActualHeight > 0)
			((IPageController)(Xamarin.Forms.Page)DataContext).ContainerArea = new Xamarin.Forms.Rectangle(0, 0, presenter.ActualWidth, presenter.ActualHeight);
		_lastWidth = presenter.ActualWidth;
		_lastHeight = presenter.ActualHeight;
	}
}
}

internal sealed class ExtendedImageRenderer : ViewRenderer<ExtendedImage, System.Windows.Controls.Image>
{
	/// <summary>
	/// The bitmap's pixel size is scaled to the constraints by ImageHelper.GetScaledSize. With no
	/// BitmapImage shown, the default SizeRequest asks for zero size.
	/// </summary>
	public override SizeRequest GetDesiredSize(double widthConstraint, double heightConstraint)
	{
		if (Control?.Source is BitmapImage source)
		{
			return new SizeRequest(
				Xamarin.Forms.Extended.ImageHelper.GetScaledSize(source.PixelWidth, source.PixelHeight,
					widthConstraint, heightConstraint));
		}

		return new SizeRequest();
	}

	protected override void OnElementChanged(Xamarin.Forms.Platform.WPF.ElementChangedEventArgs<Xamarin.Forms.Extended.ExtendedImage> e)
	{
		base.OnElementChanged(e);

		if (e.NewElement != null)
		{
			// The native Image is created only once and reused when the renderer receives a new
			// element.
			if (Control == null)
			{
				var image = new System.Windows.Controls.Image();
				image.Stretch = Stretch.Uniform;
				SetNativeControl(image);
			}
			UpdateStretchAndAlignment();
			UpdateBitmap();
		}
	}

	protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		base.OnElementPropertyChanged(sender, e);

		if (e.PropertyName == Xamarin.Forms.Extended.ExtendedImage.SourceProperty.PropertyName)
		{
			UpdateBitmap();
		}
		else if (e.PropertyName == Xamarin.Forms.Extended.ExtendedImage.AspectProperty.PropertyName)
		{
			UpdateStretchAndAlignment();
		}
	}

	public void UpdateStretchAndAlignment()
	{
		if (Element == null || Control == null)
		{
			return;
		}

		// ToStretch maps the Forms aspect to a WPF Stretch. AspectFit and AspectFill then center
		// the picture, while other aspects pin it to the top-left.
		Control.Stretch = Element.Aspect.ToStretch();
		if (Element.Aspect == Aspect.AspectFill || Element.Aspect == Aspect.AspectFit)
		{
			Control.HorizontalAlignment = HorizontalAlignment.Center;
			Control.VerticalAlignment = VerticalAlignment.Center;
		}
		else // Fill
		{
			Control.HorizontalAlignment = HorizontalAlignment.Left;
			Control.VerticalAlignment = VerticalAlignment.Top;
		}
	}

	/// <summary>
	/// Asks Forms to measure the element again, so GetDesiredSize runs against the new bitmap's
	/// size.
	/// </summary>
	private void RaiseImageSourceChanged()
	{
		((IVisualElementController)Element)?.InvalidateMeasure(Xamarin.Forms.Internals.InvalidationTrigger.RendererReady);
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}

	private void UpdateBitmap()
	{
		// The current bitmap is captured before it is replaced so it can be disposed afterwards.
		var oldImage = Control.Source as BitmapImage;

		if (Element.Source != null)
		{
			try
			{
				// Only BitmapImage sources are shown. Any other source type becomes null through
				// the as cast and displays nothing.
				Control.Source = Element.Source as BitmapImage;
				RaiseImageSourceChanged();
			}
			catch
			{
				Control.Source = null;
			}
		}
		else
		{
			Control.Source = null;
		}

		// Unless the element asks to keep the old source, the replaced bitmap is disposed.
		if (oldImage != null && !Element.KeepOldSourceOnUpdate)
		{
			oldImage.Dispose();
		}
	}
}

/// <summary>
/// Holder for padding, margin, brush, font, height and content alignment values, with no behavior
/// of its own.
/// </summary>
internal sealed class ElementStyle
{
	private System.Windows.Thickness _padding;
	private System.Windows.Thickness _margin;
	private System.Windows.Media.Brush _background;
	private System.Windows.Media.Brush _foreground;
	private double _fontSize;
	private System.Windows.FontWeight _fontWeight;
	private System.Windows.FontStyle _fontStyle;
	private System.Windows.Media.FontFamily _fontFamily;
	private double _minHeight;
	private double _maxHeight;
	private HorizontalAlignment _horizontalContentAlignment;
	private VerticalAlignment _verticalContentAlignment;

	public System.Windows.Thickness GetPadding()
	{
		return _padding;
	}

	public void SetPadding(System.Windows.Thickness value)
	{
		_padding = value;
	}

	public System.Windows.Thickness GetMargin()
	{
		return _margin;
	}

	public void SetMargin(System.Windows.Thickness value)
	{
		_margin = value;
	}

	public System.Windows.Media.Brush GetBackground()
	{
		return _background;
	}

	public void SetBackground(System.Windows.Media.Brush value)
	{
		_background = value;
	}

	public System.Windows.Media.Brush Foreground
	{
		get { return _foreground; }
		set { _foreground = value; }
	}

	public double FontSize
	{
		get { return _fontSize; }
		set { _fontSize = value; }
	}

	public System.Windows.FontWeight FontWeight
	{
		get { return _fontWeight; }
		set { _fontWeight = value; }
	}

	public System.Windows.FontStyle GetFontStyle()
	{
		return _fontStyle;
	}

	public void SetFontStyle(System.Windows.FontStyle value)
	{
		_fontStyle = value;
	}

	public System.Windows.Media.FontFamily FontFamily
	{
		get { return _fontFamily; }
		set { _fontFamily = value; }
	}

	public double GetWidth()
	{
		return _minHeight;
	}

	public void SetMinHeight(double value)
	{
		_minHeight = value;
	}

	public double GetHeight()
	{
		return _maxHeight;
	}

	public void SetMaxHeight(double value)
	{
		_maxHeight = value;
	}

	public HorizontalAlignment GetHorizontalContentAlignment()
	{
		return _horizontalContentAlignment;
	}

	public void SetHorizontalContentAlignment(HorizontalAlignment value)
	{
		_horizontalContentAlignment = value;
	}

	public VerticalAlignment VerticalContentAlignment
	{
		get { return _verticalContentAlignment; }
		set { _verticalContentAlignment = value; }
	}
}

internal sealed class ColorWheelRenderer : ViewRenderer<ColorWheel, AlveMex.Controls.WPF.ColorWheelControl>
{
	/// <summary>
	/// Remembers the last color the wheel pushed to the element, so the ColorProperty change that
	/// follows is not sent back to the wheel.
	/// </summary>
	Xamarin.Forms.Color oldColor;

	protected override void OnElementChanged(Xamarin.Forms.Platform.WPF.ElementChangedEventArgs<ColorWheel> e)
	{
		base.OnElementChanged(e);

		if (e.NewElement != null)
		{
			if (Control == null)
			{
				var colorWheel = new AlveMex.Controls.WPF.ColorWheelControl();
				colorWheel.ColorChanged += OnSomethingChanged;
				SetNativeControl(colorWheel);
			}
			UpdateHSV();
		}
	}

	/// <summary>
	/// The color goes into oldColor before Element.Color is assigned. That order makes
	/// OnElementPropertyChanged see an equal value and skip UpdateHSV. SendColorChangedByRenderer
	/// then notifies the element.
	/// </summary>
	private void OnSomethingChanged(object sender, EventArgs e)
	{
		oldColor = Control.ColorHSV.Color.ToFormsColor();
		Element.Color = oldColor;
		Element.SendColorChangedByRenderer();
	}

	protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		base.OnElementPropertyChanged(sender, e);
		// A color set from anywhere else differs from oldColor and is pushed to the wheel.
		if (e.PropertyName == ColorWheel.ColorProperty.PropertyName && Element.Color != oldColor)
		{
			UpdateHSV();
		}
	}

	private void UpdateHSV()
	{
		// Each update builds a new ColorHSV from the converted Windows color and replaces the
		// wheel's whole value.
		Control.ColorHSV = new ColorHSV
		{
			Color = Element.Color.ToWindowsColor()
		};
	}
}

internal sealed class EllipseShapeRenderer : ShapeRenderer
{
	/// <summary>
	/// ShapeRenderer does the rest of the work; this override only picks the WPF Ellipse as the
	/// native shape.
	/// </summary>
	protected override System.Windows.Shapes.Shape CreateShape()
	{
		return new System.Windows.Shapes.Ellipse();
	}
}
