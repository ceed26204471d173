using AlveMex.Data;

namespace AlveMex.AutoGen;

internal sealed class AutoGenResources
{
	internal static string GetStaticResource(string name) => "{StaticResource " + name + "}";

	internal static void RegisterBrushes()
	{
		// Loads the default dictionary first so every brush below is added to the current one;
		// adding a key that already exists may fail.
		ResourceDictionary.LoadDefault();

		// Brush keys end in the opacity times ten, so "AccentBrush4" is the accent color at 0.4
		// opacity and a bare name means full opacity.
		_LoadResourceBrush("AccentBrush", "{ThemeResource AccentColor}", 1);
		_LoadResourceBrush("AccentBrush9", "{ThemeResource AccentColor}", 0.9);
		_LoadResourceBrush("AccentBrush4", "{ThemeResource AccentColor}", 0.4);

		_LoadResourceBrush("BackgroundBrush", "{ThemeResource BackgroundColor}", 1);
		_LoadResourceBrush("ForegroundBrush", "{ThemeResource ForegroundColor}", 1);
		_LoadResourceBrush("ForegroundBrush2", "{ThemeResource ForegroundColor}", .2);
		_LoadResourceBrush("ForegroundBrush4", "{ThemeResource ForegroundColor}", .4);
		_LoadResourceBrush("ForegroundBrush6", "{ThemeResource ForegroundColor}", .6);
		_LoadResourceBrush("BackgroundBrush2", "{ThemeResource BackgroundColor}", .2);
		_LoadResourceBrush("BackgroundBrush5", "{ThemeResource BackgroundColor}", .5);
		_LoadResourceBrush("BackgroundBrush7", "{ThemeResource BackgroundColor}", .7);
		_LoadResourceBrush("BackgroundBrush9", "{ThemeResource BackgroundColor}", .9);

		// Uses the same color and opacity as BackgroundBrush5 but keeps its own key.
		_LoadResourceBrush("TileBackgroundBrush", "{ThemeResource BackgroundColor}", .5);
	}

	/// <summary>
	/// Takes the color as a theme resource string, not a resolved color, so the brush keeps
	/// following the theme.
	/// </summary>
	static void _LoadResourceBrush(string brushKey, string color, double opacity)
	{
		ResourceDictionary.Current.Resources.Add(new SolidColorBrush()
		{
			Key = brushKey,
			Color = color,
			Opacity = opacity
		});
	}

	internal static string _ToColorResourceString(AlveMex.Data.Legacy.ThemeColorType type)
	{
		switch (type)
		{
			case AlveMex.Data.Legacy.ThemeColorType.Accent:
				return "{ThemeResource AccentColor}";
			case AlveMex.Data.Legacy.ThemeColorType.Background:
				return "{ThemeResource BackgroundColor}";
			case AlveMex.Data.Legacy.ThemeColorType.Foreground:
				return "{ThemeResource ForegroundColor}";
			// Unknown color types fall back to the foreground color.
			default:
				return "{ThemeResource ForegroundColor}";
		}
	}
}
