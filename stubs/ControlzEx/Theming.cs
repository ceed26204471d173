// Stand-in for ControlzEx (ControlzEx.Theming): a runtime theme is a resource dictionary of accent and base brushes that ChangeTheme merges into the application's resources.
using System.Windows;
using System.Windows.Media;

namespace ControlzEx.Theming
{
    public class Theme
    {
        public Theme(ResourceDictionary resources)
        {
            Resources = resources;
        }

        public ResourceDictionary Resources { get; }
    }

    public class RuntimeThemeGenerator
    {
        public static RuntimeThemeGenerator Current { get; } = new RuntimeThemeGenerator();

        public Theme GenerateRuntimeTheme(string baseColorScheme, Color accentBaseColor, bool useHSL)
        {
            var dark = baseColorScheme == ThemeManager.BaseColorDark;
            var resources = new ResourceDictionary();
            resources["ControlzEx.Theming.AccentColor"] = accentBaseColor;
            resources["ControlzEx.Theming.AccentBrush"] = Freeze(new SolidColorBrush(accentBaseColor));
            var highlight = Color.FromArgb(0x99, accentBaseColor.R, accentBaseColor.G, accentBaseColor.B);
            resources["ControlzEx.Theming.HighlightBrush"] = Freeze(new SolidColorBrush(highlight));
            resources["ControlzEx.Theming.BackgroundBrush"] = Freeze(new SolidColorBrush(dark ? Color.FromRgb(0x25, 0x25, 0x25) : Colors.White));
            resources["ControlzEx.Theming.ForegroundBrush"] = Freeze(new SolidColorBrush(dark ? Colors.White : Colors.Black));
            resources[SystemColors.HighlightBrushKey] = Freeze(new SolidColorBrush(accentBaseColor));
            return new Theme(resources);
        }

        static Brush Freeze(Brush brush)
        {
            brush.Freeze();
            return brush;
        }
    }

    public class ThemeManager
    {
        public const string BaseColorLight = "Light";
        public const string BaseColorDark = "Dark";

        public static ThemeManager Current { get; } = new ThemeManager();

        Theme applied;

        /// <summary>The previously applied theme's dictionary is replaced by the new one.</summary>
        public Theme ChangeTheme(Application app, Theme newTheme)
        {
            var merged = app.Resources.MergedDictionaries;
            if (applied != null)
                merged.Remove(applied.Resources);
            merged.Add(newTheme.Resources);
            applied = newTheme;
            return newTheme;
        }
    }
}
