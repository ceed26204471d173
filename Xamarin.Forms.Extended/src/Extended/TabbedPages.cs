namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// A TabbedPage with its tabs above the pages; the line under the selected tab takes
    /// BarIndicatorColor.
    /// </summary>
    public class TopTabbedPage : TabbedPage
    {
        public static readonly BindableProperty BarIndicatorColorProperty = BindableProperty.Create(nameof(BarIndicatorColor), typeof(Color), typeof(TopTabbedPage), Color.Default);

        public Color BarIndicatorColor
        {
            get { return (Color)GetValue(BarIndicatorColorProperty); }
            set { SetValue(BarIndicatorColorProperty, value); }
        }
    }

    /// <summary>
    /// A TabbedPage with its tabs below the pages.
    /// </summary>
    public class BottomTabbedPage : TabbedPage
    {
    }
}
