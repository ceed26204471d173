namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// A NavigationPage that can refuse the iOS back swipe, for example while a page has unsaved
    /// edits.
    /// </summary>
    public class ExtendedNavigationPage : NavigationPage
    {
        /// <summary>
        /// Returns true to cancel the back gesture.
        /// </summary>
        public virtual bool CanceliOSBackGesture()
        {
            return false;
        }
    }
}
