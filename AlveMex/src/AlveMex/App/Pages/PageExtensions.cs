/*
 * Adds extension helpers for pages. One group toggles the iOS safe-area platform setting.
 * ShowDialog pushes a page through AppManagerBase.Current and waits until the detail
 * NavigationPage pops or removes that same page.
 */
using AlveMex.Data;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.PlatformConfiguration;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace AlveMex.App.Pages
{
    internal static class PageExtensions
    {
        public static bool GetUseSafeArea(this Page page)
        {
            return Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(page.On<iOS>());
        }

        public static void SetUseSafeArea(this Page page)
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(page.On<iOS>(), true);
        }

        public static void SetUseSafeArea(this Page page, bool value)
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(page.On<iOS>(), value);
        }

        /// <summary>
        /// Completes when the page leaves the stack by either a pop or a removal request.
        /// TrySetResult lets both events fire without throwing on the second.
        /// App.Current.DetailPage must be a NavigationPage, because the casts are unchecked.
        /// </summary>
        public static async Task ShowDialog(this Page page, bool restoreIsBusyStateOnClose)
        {
            AppManagerBase manager = AppManagerBase.Current;
            bool previousIsBusy = manager.IsBusy;
            var completionSource = new TaskCompletionSource<bool>();

            EventHandler<NavigationEventArgs> poppedHandler = (s, e) =>
            {
                if (e.Page == page)
                {
                    completionSource.TrySetResult(true);
                }
            };

            EventHandler<Xamarin.Forms.Internals.NavigationRequestedEventArgs> removePageHandler = (s, e) =>
            {
                if (e.Page == page)
                {
                    completionSource.TrySetResult(true);
                }
            };

            (App.Current.DetailPage as NavigationPage).RemovePageRequested += removePageHandler;
            (App.Current.DetailPage as NavigationPage).Popped += poppedHandler;

            // The handlers are attached before the push, so even an immediate close is caught. The
            // earlier IsBusy value is restored on close only when restoreIsBusyStateOnClose is
            // true; otherwise it is left as is.
            manager.IsBusy = false;
            await manager.PushPage(page);
            await completionSource.Task;

            (App.Current.DetailPage as NavigationPage).Popped -= poppedHandler;
            (App.Current.DetailPage as NavigationPage).RemovePageRequested -= removePageHandler;

            if (restoreIsBusyStateOnClose)
            {
                manager.IsBusy = previousIsBusy;
            }
        }
    }
}
