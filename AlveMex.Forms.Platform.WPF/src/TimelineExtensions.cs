/*
 * Points a timeline's storyboard target property at the given property name, wrapped as a
 * PropertyPath.
 */
using System.Windows;
using System.Windows.Media.Animation;

internal static class TimelineExtensions
{
    internal static void SetTargetPropertyName(this Timeline timeline, string propertyName)
    {
        Storyboard.SetTargetProperty(timeline, new PropertyPath(propertyName));
    }
}
