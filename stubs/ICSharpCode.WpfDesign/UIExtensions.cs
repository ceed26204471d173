// Stand-in for ICSharpCode.WpfDesign.UIExtensions: a search of the visual tree below an element.
using System.Windows;
using System.Windows.Media;

namespace ICSharpCode.WpfDesign.UIExtensions
{
    public static class UIHelpers
    {
        /// <summary>The first descendant of the given type, breadth first; null when there is none.</summary>
        public static T TryFindChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                var element = queue.Dequeue();
                var count = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(element) : 0;
                for (var i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(element, i);
                    if (child is T found)
                        return found;
                    queue.Enqueue(child);
                }
            }
            return null;
        }
    }
}
