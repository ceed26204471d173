using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    /// <summary>
    /// Item templates of the app's lists: one line of text bound to a property of the item.
    /// </summary>
    internal static class CollectionViewTemplates
    {
        public static DataTemplate GenerateDefaultTemplate(string path, Color color)
        {
            return Create(path, color, 17);
        }

        public static DataTemplate GenerateSmallTemplate(string path, Color color)
        {
            return Create(path, color, 14);
        }

        public static DataTemplate GenerateCheckBoxTemplate(string path, Color color)
        {
            return Create(path, color, 17);
        }

        public static DataTemplate GenerateDrawerTemplate(string path)
        {
            return Create(path, Theme.ForegroundColor, 17);
        }

        private static DataTemplate Create(string path, Color color, double fontSize)
        {
            return new DataTemplate(() =>
            {
                var label = new ExtendedLabel
                {
                    TextColor = color,
                    FontSize = fontSize,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(16, 0),
                };
                label.SetBinding(ExtendedLabel.TextProperty, path);
                return label;
            });
        }
    }
}
