/*
 * Applies a theme dictionary to a framework element through ThemeDictionaryBehavior, using either
 * DefaultTheme.xaml or a relative path the caller supplies.
 */
using System;
using System.Windows;

internal static class FrameworkElementExtensions
{
    internal static void SetDefault(this FrameworkElement frameworkElement)
    {
        ThemeDictionaryBehavior.SetCurrentThemeDictionary(frameworkElement, new Uri("DefaultTheme.xaml", UriKind.Relative));
    }

    internal static void SetDefault(this FrameworkElement frameworkElement, string source)
    {
        ThemeDictionaryBehavior.SetCurrentThemeDictionary(frameworkElement, new Uri(source, UriKind.Relative));
    }
}
