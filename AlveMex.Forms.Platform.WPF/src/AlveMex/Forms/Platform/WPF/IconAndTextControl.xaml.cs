/*
 * A WPF user control that shows an optional icon next to optional text. The Icon property accepts
 * several kinds of source. OnIconSourceChanged turns the source into a font glyph, a bitmap image
 * or a URI, and shows the one matching element (FontIconText, IconImage or IconBitmap), or
 * collapses the icon container when nothing resolves. The private UpdateLayout then sets
 * ContentStack's order, orientation, flow direction and label margin from IconPosition and
 * Spacing. That step is skipped while the batch flag set by BeginUpdate is on, and EndUpdate
 * performs it once. Font families built for glyphs are cached in a static dictionary shared by
 * every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Xamarin.Forms.Extended;

namespace AlveMex.Forms.Platform.WPF
{
	/// <summary>
	/// Interaction logic for IconAndTextControl.xaml
	/// </summary>
	public sealed partial class IconAndTextControl : UserControl
	{
		/// <summary>
		/// Keyed by the font family name string; each distinct name is built once, added on first
		/// use and never removed.
		/// </summary>
		private static readonly Dictionary<string, FontFamily> _fontFamilies = new Dictionary<string, FontFamily>();

		/// <summary>
		/// Changing this reruns the full icon resolution so the glyph font size is recomputed with
		/// or without padding.
		/// </summary>
		public static readonly DependencyProperty PadFontIconsProperty =
			DependencyProperty.Register(nameof(PadFontIcons), typeof(bool), typeof(IconAndTextControl), new PropertyMetadata(false, (s, e) => ((IconAndTextControl)s).OnIconPaddingChanged(e)));
		public bool PadFontIcons
		{
			get { return (bool)GetValue(PadFontIconsProperty); }
			set { SetValue(PadFontIconsProperty, value); }
		}

		public static readonly DependencyProperty TextDecorationsProperty =
			DependencyProperty.Register(nameof(TextDecorations), typeof(TextDecorationCollection), typeof(IconAndTextControl));
		public TextDecorationCollection TextDecorations
		{
			get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
			set { SetValue(TextDecorationsProperty, value); }
		}

		/// <summary>
		/// Only consulted for string icons, as the font family resource key passed to the
		/// converter; a change reruns icon resolution.
		/// </summary>
		public static readonly DependencyProperty IconFontFamilyOverrideProperty =
			DependencyProperty.Register(nameof(IconFontFamilyOverride), typeof(string), typeof(IconAndTextControl), new PropertyMetadata(null, (s, e) => ((IconAndTextControl)s).OnIconSourceChanged(e)));
		public string IconFontFamilyOverride
		{
			get { return (string)GetValue(IconFontFamilyOverrideProperty); }
			set { SetValue(IconFontFamilyOverrideProperty, value); }
		}

		public static readonly DependencyProperty IconProperty =
			DependencyProperty.Register("Icon", typeof(object), typeof(IconAndTextControl), new PropertyMetadata(null, (s, e) => ((IconAndTextControl)s).OnIconSourceChanged(e)));
		public object Icon
		{
			get { return GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}


		public static readonly DependencyProperty IconPositionProperty =
			DependencyProperty.Register(nameof(IconPosition), typeof(Xamarin.Forms.Extended.IconPosition), typeof(IconAndTextControl), new PropertyMetadata(Xamarin.Forms.Extended.IconPosition.Left, (s, e) => ((IconAndTextControl)s).OnIconPositionChanged(e)));
		public Xamarin.Forms.Extended.IconPosition IconPosition
		{
			get { return (Xamarin.Forms.Extended.IconPosition)GetValue(IconPositionProperty); }
			set { SetValue(IconPositionProperty, value); }
		}

		/// <summary>
		/// Defaults to 20. A change reruns icon resolution, which also resizes the icon container
		/// and the glyph font.
		/// </summary>
		public static readonly DependencyProperty IconSizeProperty =
			DependencyProperty.Register(nameof(IconSize), typeof(double), typeof(IconAndTextControl), new PropertyMetadata(20d, (s, e) => ((IconAndTextControl)s).OnIconSourceChanged(e)));
		public double IconSize
		{
			get { return (double)GetValue(IconSizeProperty); }
			set { SetValue(IconSizeProperty, value); }
		}

		public static readonly DependencyProperty ShowIconAsMonochromeProperty =
			DependencyProperty.Register(nameof(ShowIconAsMonochrome), typeof(bool), typeof(IconAndTextControl), new PropertyMetadata(false, (s, e) => ((IconAndTextControl)s).OnShowIconAsMonochromeChanged(e)));
		public bool ShowIconAsMonochrome
		{
			get { return (bool)GetValue(ShowIconAsMonochromeProperty); }
			set { SetValue(ShowIconAsMonochromeProperty, value); }
		}

		/// <summary>
		/// Defaults to 0; a change only reruns layout, which applies it as the label's margin
		/// toward the icon.
		/// </summary>
		public static readonly DependencyProperty SpacingProperty =
			DependencyProperty.Register(nameof(Spacing), typeof(double), typeof(IconAndTextControl), new PropertyMetadata(0d, (s, e) => ((IconAndTextControl)s).OnIconSpacingChanged(e)));
		public double Spacing
		{
			get { return (double)GetValue(SpacingProperty); }
			set { SetValue(SpacingProperty, value); }
		}

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register(nameof(Text), typeof(string), typeof(IconAndTextControl), new PropertyMetadata(null, (s, e) => ((IconAndTextControl)s).OnTextChanged(e)));
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}


		public IconAndTextControl()
		{
			this.InitializeComponent();
		}

		private void OnShowIconAsMonochromeChanged(DependencyPropertyChangedEventArgs e)
		{
			IconBitmap.ShowAsMonochrome = ShowIconAsMonochrome;
		}

		/// <summary>
		/// Twenty percent of IconSize, truncated to a whole number: an IconSize of 20 gives 4,
		/// while an IconSize of 3 gives 0 because 0.6 truncates.
		/// </summary>
		private int GetIconPadding()
		{
			return (int)(IconSize * 0.2);
		}

		/// <summary>
		/// The path is resolved from the parent folder of FileImageSourceExtensions.ProjectPath.
		/// Returns null when no file exists there, so the caller falls through to the
		/// collapsed-icon branch.
		/// </summary>
		private Uri GetUriFromImagePath(string relativeFilePath)
		{
			string ResolvedPath = Path.Combine(FileImageSourceExtensions.ProjectPath, @"..", relativeFilePath);
			return File.Exists(ResolvedPath) ? new Uri(ResolvedPath, UriKind.Absolute) : null;
		}

		/// <summary>
		/// NaN means automatic size in WPF. Side positions fix the icon container's width and let
		/// its height follow the row; top and bottom fix the height instead. Any other enum value
		/// leaves the sizes unchanged.
		/// </summary>
		private void SetIconPositioning()
		{
			switch (IconPosition)
			{
				case Xamarin.Forms.Extended.IconPosition.Left:
				case Xamarin.Forms.Extended.IconPosition.Right:
					IconContainer.Width = IconSize;
					IconContainer.Height = double.NaN;
					break;

				case Xamarin.Forms.Extended.IconPosition.Bottom:
				case Xamarin.Forms.Extended.IconPosition.Top:
					IconContainer.Width = double.NaN;
					IconContainer.Height = IconSize;
					break;
			}
		}

		/// <summary>
		/// Icon sources are tried in this order: a font glyph first, then a native bitmap, then a
		/// URI. If none resolves, the icon container is collapsed. Each branch sets all three icon
		/// elements' visibility, so at most one is shown.
		/// </summary>
		private void OnIconSourceChanged(DependencyPropertyChangedEventArgs e)
		{
			SetIconPositioning();

			BitmapImage NativeImage = null;
			Uri iconUri = null;
			string fontFamily = null;
			string glyph = null;

			switch (Icon)
			{
				case FontIconSource extendedIconSource:
					fontFamily = extendedIconSource.FontFamily;
					glyph = extendedIconSource.Glyph;
					break;

				case NativeImageSource nativeIconSource:
					// A source that is not a BitmapImage gives null here and, with no other value
					// set, ends in the collapsed branch.
					NativeImage = nativeIconSource.Source as BitmapImage;
					break;

				case ExtendedFileImageSource filePathIconSource:
					iconUri = filePathIconSource.ToUri();
					break;

				case UriIconSource uriIconSource:
					iconUri = uriIconSource.Uri;
					break;

				case string stringIconName:
					// A non-empty override wins; otherwise the key comes from the resource found
					// under the default icon font family style key, and is null if that resource
					// is missing or not a string.
					string fontFamilyResourceKey = !string.IsNullOrEmpty(IconFontFamilyOverride) ? IconFontFamilyOverride : TryFindResource(IconAndTextControlStyleKeys.DefaultIconFontFamily) as string;

					// When the converter cannot map the name to a glyph, the same string is tried
					// as a relative image file path.
					if (!IconConverterManager.Converter.TryGetFontIcon(stringIconName, out fontFamily, out glyph, fontFamilyResourceKey))
					{
						iconUri = GetUriFromImagePath(stringIconName);
					}
					break;

				default:
					break;
			}


			// Both a family and a glyph are required; a source with only one of them falls through
			// to the later branches.
			if (fontFamily != null && glyph != null)
			{
				IconContainer.Visibility = Visibility.Visible;

				if (PadFontIcons)
				{
					double iconPadding = GetIconPadding();
					// With padding, the glyph shrinks by the padding on both sides: IconSize 20
					// gives padding 4 and font size 12. Both paths clamp at 1, so an IconSize of 0
					// still gives font size 1.
					FontIconText.FontSize = Math.Max(IconSize - 2 * iconPadding, 1);
				}
				else
				{
					FontIconText.FontSize = Math.Max(IconSize, 1);
				}


				if (!_fontFamilies.TryGetValue(fontFamily, out FontFamily fontIconFamily))
				{
					// The family name is resolved against the application's pack URI base, so font
					// families stored in application resources can be found.
					fontIconFamily = new FontFamily(new Uri("pack://application:,,,/"), fontFamily);
					_fontFamilies.Add(fontFamily, fontIconFamily);
				}

				FontIconText.FontFamily = fontIconFamily;
				FontIconText.Text = glyph;
				FontIconText.Visibility = Visibility.Visible;
				IconBitmap.Visibility = Visibility.Collapsed;
				IconImage.Visibility = Visibility.Collapsed;
				// The native image source is cleared whenever its element is hidden, so a previous
				// bitmap is not kept.
				IconImage.Source = null;

				UpdateLayout();
			}
			else if (NativeImage != null)
			{
				IconContainer.Visibility = Visibility.Visible;
				IconImage.Source = NativeImage;
				IconImage.Visibility = Visibility.Visible;
				FontIconText.Visibility = Visibility.Collapsed;
				IconBitmap.Visibility = Visibility.Collapsed;

				UpdateLayout();
			}
			else if (iconUri != null)
			{
				IconContainer.Visibility = Visibility.Visible;
				IconBitmap.UriSource = iconUri;
				IconBitmap.Visibility = Visibility.Visible;
				FontIconText.Visibility = Visibility.Collapsed;
				IconImage.Visibility = Visibility.Collapsed;
				IconImage.Source = null;

				UpdateLayout();
			}
			else
			{
				IconContainer.Visibility = Visibility.Collapsed;
				IconImage.Source = null;
				IconBitmap.Visibility = Visibility.Collapsed;
				FontIconText.Visibility = Visibility.Collapsed;
				IconImage.Visibility = Visibility.Collapsed;

				UpdateLayout();
			}
		}

		private void OnIconPositionChanged(DependencyPropertyChangedEventArgs e)
		{
			SetIconPositioning();
			UpdateLayout();
		}

		private void OnIconPaddingChanged(DependencyPropertyChangedEventArgs e)
		{
			OnIconSourceChanged(e);
		}

		private void OnIconSpacingChanged(DependencyPropertyChangedEventArgs e)
		{
			UpdateLayout();
		}


		/// <summary>
		/// Null or empty text collapses the label, which makes UpdateLayout fall back to the plain
		/// horizontal arrangement with no margin.
		/// </summary>
		private void OnTextChanged(DependencyPropertyChangedEventArgs e)
		{
			if (!string.IsNullOrEmpty(Text))
			{
				LabelText.Text = Text;
				LabelText.Visibility = Visibility.Visible;
			}
			else
			{
				LabelText.Visibility = Visibility.Collapsed;
				LabelText.Text = string.Empty;
			}

			UpdateLayout();
		}

		/// <summary>
		/// True between BeginUpdate and EndUpdate; while it is set, UpdateLayout returns without
		/// doing anything.
		/// </summary>
		bool true_IfUpdatingBatch;

		public void BeginUpdate()
		{
			true_IfUpdatingBatch = true;
		}

		/// <summary>
		/// Clearing the flag before the call lets this single layout pass apply every change made
		/// during the batch.
		/// </summary>
		public void EndUpdate()
		{
			true_IfUpdatingBatch = false;
			UpdateLayout();
		}

		/// <summary>
		/// Hides UIElement.UpdateLayout for calls made inside this class, so every property
		/// callback goes through the batch check before the base layout runs.
		/// </summary>
		private new void UpdateLayout()
		{
			if (true_IfUpdatingBatch)
				return;

			// Ordering, orientation and spacing only matter when both the label and the icon are
			// shown; otherwise everything is reset to a horizontal, left-to-right stack with no
			// margin.
			if (LabelText.Visibility == Visibility.Visible && IconContainer.Visibility == Visibility.Visible)
			{
				// The stack shows its children in order: Bottom puts the label before the icon,
				// every other position puts it back after the icon.
				var labelFirst = IconPosition == Xamarin.Forms.Extended.IconPosition.Bottom;
				if ((ContentStack.Children.IndexOf(LabelText) == 0) != labelFirst)
				{
					ContentStack.Children.Remove(LabelText);
					ContentStack.Children.Insert(labelFirst ? 0 : 1, LabelText);
				}

				switch (IconPosition)
				{
					case Xamarin.Forms.Extended.IconPosition.Left:
						ContentStack.Orientation = System.Windows.Controls.Orientation.Horizontal;
						ContentStack.FlowDirection = System.Windows.FlowDirection.LeftToRight;
						LabelText.Margin = new Thickness(Spacing, 0, 0, 0);
						break;
					// Right-to-left flow mirrors the horizontal stack, so the first child, the
					// icon, sits at the right. The label's left margin is mirrored too and still
					// falls between them.
					case Xamarin.Forms.Extended.IconPosition.Right:
						ContentStack.Orientation = System.Windows.Controls.Orientation.Horizontal;
						ContentStack.FlowDirection = System.Windows.FlowDirection.RightToLeft;
						LabelText.Margin = new Thickness(Spacing, 0, 0, 0);
						break;
					case Xamarin.Forms.Extended.IconPosition.Top:
						ContentStack.Orientation = System.Windows.Controls.Orientation.Vertical;
						ContentStack.FlowDirection = System.Windows.FlowDirection.LeftToRight;
						LabelText.Margin = new Thickness(0, Spacing, 0, 0);
						break;
					// The label was moved first above, so the bottom margin separates it from the
					// icon below it.
					case Xamarin.Forms.Extended.IconPosition.Bottom:
						ContentStack.Orientation = System.Windows.Controls.Orientation.Vertical;
						ContentStack.FlowDirection = System.Windows.FlowDirection.LeftToRight;
						LabelText.Margin = new Thickness(0, 0, 0, Spacing);
						break;
				}
			}
			else
			{
				ContentStack.Orientation = System.Windows.Controls.Orientation.Horizontal;
				ContentStack.FlowDirection = System.Windows.FlowDirection.LeftToRight;
				LabelText.Margin = new Thickness(0, 0, 0, 0);
			}

			base.UpdateLayout();
		}
	}
}
