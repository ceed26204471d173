/*
 * Hosts the app's detail navigation stack: a replaceable root page plus at most one tracked
 * "opened" page above it. GetPage builds pages from file names and caches them in _pages, so the
 * same name returns the same instance until ClearCache runs. The Safe*, Open, Close and
 * ReplaceRoot methods hold _navigationSemaphore around their stack changes, while
 * PushAsync(string, ...) takes no lock and is called from inside those locked sections.
 * ReplaceRoot pushes the new root, then waits for its Appearing handler to remove every other page
 * before releasing the lock. Pop and pop-to-root events clear the opened-page fields, so later
 * close requests for that page do nothing.
 */
using AlveMex.App.Icons;
using AlveMex.Communication;
using AlveMex.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.Page;
using Device = Xamarin.Forms.Device;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace AlveMex.App.Pages
{
	internal class MainDetailPage : ExtendedNavigationPage, IMainPage
	{
		/// <summary>
		/// A count of one lets only one navigation change run at a time; SemaphoreSlim is not
		/// reentrant, so code already holding it must not call a Safe* method or the locked
		/// ReplaceRoot, or it waits on itself forever.
		/// </summary>
		readonly SemaphoreSlim _navigationSemaphore;
		/// <summary>
		/// Set on the first Appearing, so HandleOpenProject runs once per instance.
		/// </summary>
		bool _initialized;

		public PageController Controller { get; set; }

		/// <summary>
		/// Keyed by the exact file name given to GetPage, for example "Groups/A/B"; entries stay
		/// until ClearCache.
		/// </summary>
		Dictionary<string, Page> _pages;

		Page _rootPage;
		/// <summary>
		/// Null whenever the root was set from a Page object, so the next ReplaceRoot by name
		/// always builds and pushes a new root.
		/// </summary>
		string _rootFileName;

		/// <summary>
		/// These three fields describe the page last opened by OpenPage and are cleared together by
		/// ResetOpenedPage.
		/// </summary>
		string _openedPageFileName;
		string _openedPageDevice;
		Page _openedPage;

		/// <summary>
		/// Non-null only while ReplaceRoot(Page) is waiting; NewRoot_Appearing completes it once
		/// the stack holds only the root.
		/// </summary>
		TaskCompletionSource<bool> _clearAllButRoot;

		/// <summary>
		/// Starts with an empty root page, which the first ReplaceRoot replaces.
		/// </summary>
		public MainDetailPage()
		{
			_navigationSemaphore = new SemaphoreSlim(1, 1);
			_pages = new Dictionary<string, Page>();

			_rootPage = new ContentPage { BackgroundColor = Color.Transparent };
			// Pushed unanimated, so the stack is not empty before the first root replacement.
			PushAsync(_rootPage, false);

			Appearing += HandleAppearing;
			Popped += MainDetailPage_Popped;
			PoppedToRoot += MainDetailPage_PoppedToRoot;
		}

		/// <summary>
		/// Cached pages lose their toolbar items and tabbed children before the cache is dropped;
		/// pages already on the stack stay there, and the next GetPage builds new instances.
		/// </summary>
		public void ClearCache()
		{
			App.Current.Manager.ClearImageCache();

			foreach (var page in _pages.Values)
			{
				page.ToolbarItems.Clear();

				if (page is TabbedPage tabbedPage)
				{
					tabbedPage.Children.Clear();
				}
			}

			_pages.Clear();
		}

		/// <summary>
		/// Closes only when the device matches the context recorded by OpenPage; any other device
		/// is ignored.
		/// </summary>
		public async Task CloseDeviceDetails(string device)
		{
			if (device == _openedPageDevice)
			{
				await ClosePage();
			}
		}

		public async Task ClosePage(string fileName)
		{
			if (fileName == _openedPageFileName)
			{
				await ClosePage();
			}
		}

		/// <summary>
		/// Removes the opened page and everything up to the current page, then pops the current
		/// page; with stack [root, A(opened), B, C], TryClosePages(A, C) leaves [root, C] and
		/// PopAsync leaves [root].
		/// </summary>
		public async Task ClosePage()
		{
			if (_openedPage is null)
			{
				return;
			}

			await _navigationSemaphore.WaitAsync();

			try
			{
				// Checked again under the lock because a pop or root replacement may have reset
				// the field while this call waited.
				if (_openedPage != null && TryClosePages(_openedPage, CurrentPage))
				{
					await PopAsync();
				}
			}
			finally
			{
				_navigationSemaphore.Release();
			}
		}

		public async Task OpenDeviceDetails(string device)
		{
			// The page file comes from the device's "<device>.DetailsTemplate" variable, and the
			// device becomes the page context.
			string fileName = App.CommService.GetVariableValue(device + ".DetailsTemplate");
			await OpenPage(fileName, device);
		}

		/// <summary>
		/// Pushes first, then removes the previous opened page and anything between it and the new
		/// one, so one opened page stays above the root; with [root, A] opening B: push gives
		/// [root, A, B], then TryClosePages(A, B) leaves [root, B].
		/// </summary>
		public async Task OpenPage(string fileName, string deviceContext = null)
		{
			await _navigationSemaphore.WaitAsync();

			try
			{
				Page page = await PushAsync(fileName, deviceContext, true);

				if (_openedPage != null)
				{
					TryClosePages(_openedPage, page);
				}

				// Update values
				_openedPage = page;
				_openedPageFileName = fileName;
				_openedPageDevice = deviceContext;
			}
			finally
			{
				_navigationSemaphore.Release();
			}
		}

		public async Task GoToGroup(string group)
		{
			await ReplaceRoot("Groups/" + group);
		}

		public async Task ReplaceRoot(string fileName)
		{
			if (_rootFileName == fileName)
			{
				// A matching name means the root is already built and on the stack, so only the
				// pages above it are popped.
				if (Navigation.NavigationStack.Count > 1)
				{
					// If the root name is the same, the page is already initialized.
					// We only need to pop to root.
					await SafePopToRootAsync();
				}

				return;
			}

			// Update values
			Page newRoot = GetPage(fileName);

			// GetPage runs before the lock is taken, so an unknown group name throws
			// FileNotFoundException without changing the stack.
			await ReplaceRoot(newRoot);
			// Set after the await because ReplaceRoot(Page) clears it first.
			_rootFileName = fileName;
		}

		public async Task ReplaceRoot(Page newRoot)
		{
			_rootFileName = null;

			await _navigationSemaphore.WaitAsync();

			try
			{
				BarTextColor = Theme.ForegroundColor;
				BackgroundColor = Color.Transparent;
				BarBackgroundColor = Color.Transparent;

				// Get old root
				Page oldRoot = _rootPage;

				// Passing the current root again only reapplies the bar colours and resets the
				// opened page.
				if (oldRoot != newRoot)
				{
					// The root is pushed on top of the old pages, so its back button is hidden.
					Xamarin.Forms.NavigationPage.SetHasBackButton(newRoot, false);
					// Detached from the old root so that page appearing later cannot clear the
					// stack.
					oldRoot.Appearing -= NewRoot_Appearing;
					newRoot.Appearing += NewRoot_Appearing;

					// Update root and push the new page
					_rootPage = newRoot;
					// Created before the push so the Appearing raised during the push finds it.
					_clearAllButRoot = new TaskCompletionSource<bool>();
					await PushAsync(newRoot, false);

					// Wait until appear event finishes, after that pages stack will be fully cleared
					await _clearAllButRoot.Task;

					_clearAllButRoot = null;
					newRoot.Appearing -= NewRoot_Appearing;
				}

				// Opened page is removed so we should clear its reference
				ResetOpenedPage();
			}
			finally
			{
				_navigationSemaphore.Release();
			}
		}

		void ResetOpenedPage()
		{
			_openedPage = null;
			_openedPageDevice = null;
			_openedPageFileName = null;
		}

		/// <summary>
		/// Wrappers around the base navigation calls that hold the navigation lock; code outside
		/// the lock navigates through these.
		/// </summary>
		public async Task SafePopAsync()
		{
			await _navigationSemaphore.WaitAsync();

			try
			{
				await PopAsync();
			}
			finally
			{
				_navigationSemaphore.Release();
			}
		}

		public async Task SafePopToRootAsync()
		{
			await _navigationSemaphore.WaitAsync();

			try
			{
				await PopToRootAsync();
			}
			finally
			{
				_navigationSemaphore.Release();
			}
		}

		public async Task SafePushAsync(Page page, bool animated)
		{
			await _navigationSemaphore.WaitAsync();

			try
			{
				await PushAsync(page, animated);
			}
			finally
			{
				_navigationSemaphore.Release();
			}
		}

		public async Task<Page> SafePushAsync(string fileName, string deviceContext = null)
		{
			await _navigationSemaphore.WaitAsync();

			try
			{
				Page page = await PushAsync(fileName, deviceContext);
				return page;
			}
			finally
			{
				_navigationSemaphore.Release();
			}
		}

		/// <summary>
		/// Tries to close the pages from the given page until the given page.
		/// </summary>
		/// <returns>Returns true if the given <paramref name="from"/> page found</returns>
		bool TryClosePages(Page from, Page until)
		{
			// Walks the stack bottom to top, removing from `from` until it reaches `until`, which
			// is never removed; pages below `from` stay, and if `until` lies below `from`, removal
			// runs to the top.
			bool found = false;
			bool removing = false;

			// Iterates a snapshot because RemovePage changes the stack during the loop.
			foreach (Page page in Navigation.NavigationStack.ToArray())
			{
				if (page == from)
				{
					found = true;
					removing = true;
				}
				else if (page == until)
				{
					removing = false;
				}

				if (removing && page != until)
				{
					Navigation.RemovePage(page);
					App.Current.Manager.DisposeRenderer(page);
				}
			}

			return found;
		}

		/// <summary>
		/// Clears the stack down to _rootPage while ReplaceRoot waits, refreshes the bars, then
		/// releases the waiting call; TrySetResult ignores a second completion.
		/// </summary>
		void NewRoot_Appearing(object sender, EventArgs e)
		{
			if (_clearAllButRoot != null)
			{
				foreach (Page page in Navigation.NavigationStack.ToArray())
				{
					if (page != _rootPage)
					{
						Navigation.RemovePage(page);
						App.Current.Manager.DisposeRenderer(page);
					}
				}

				App.Current.Manager.UpdateBackgroundAndBars();

				_clearAllButRoot.TrySetResult(true);
			}
		}

		void HandleAppearing(object sender, EventArgs e)
		{
			if (!_initialized)
			{
				App.Current.Manager.HandleOpenProject();

				_initialized = true;
			}
		}

		/// <summary>
		/// "Groups/&lt;collection&gt;" yields a collection page and
		/// "Groups/&lt;collection&gt;/&lt;group&gt;" a group page; "Groups/A/B/C" splits into four
		/// parts and uses only A and B; a group or collection that is not found throws
		/// FileNotFoundException and nothing is cached.
		/// </summary>
		Page GetPage(string fileName)
		{
			Page page = null;

			// Check cached pages first
			if (!_pages.TryGetValue(fileName, out page))
			{
				// Handle if group page
				if (fileName.StartsWith("Groups/"))
				{
					string[] fileParts = fileName.Split('/');

					// Single group
					if (fileParts.Length >= 3)
					{
						GroupCollection collection = Groups.Current.Collections.Where(x => x.Name == fileParts[1]).FirstOrDefault();

						if (collection != null)
						{
							Group group = collection.Groups.Where(x => x.Name == fileParts[2]).FirstOrDefault();

							if (group != null)
							{
								page = new Views.HRGroupPage(group);
							}
						}
					}
					// Group page
					else if (fileParts.Length >= 2)
					{
						GroupCollection collection = Groups.Current.Collections.Where(x => x.Name == fileParts[1]).FirstOrDefault();

						if (collection != null)
						{
							page = new Views.HRGroupCollectionPage(collection);
						}
					}

					if (page == null)
					{
						throw new FileNotFoundException(null, fileName);
					}
				}
				// Check json files
				else
				{
					page = PageCreator.CreatePage(fileName);
				}

				// Set parent
				page.Parent = this;

				UpdateFormsProperties(page);

				// Add cannot meet a duplicate key because TryGetValue just missed this name.
				_pages.Add(fileName, page);
			}

			return page;
		}

		/// <summary>
		/// Only hides the navigation bar, never shows it; on iOS it also applies safe-area and
		/// status-bar settings, and recurses into tabbed children.
		/// </summary>
		public static void UpdateFormsProperties(Page page)
		{
			bool appBarVisible = PageAttachedProperties.GetActualIsAppBarVisible(page);

			if (!appBarVisible)
			{
				page.SetValue(Xamarin.Forms.NavigationPage.HasNavigationBarProperty, false);
			}

			if (Device.RuntimePlatform == Device.iOS)
			{
				bool actualSafeAreaEnabled = PageAttachedProperties.GetActualIsSafeAreaEnabled(page);
				page.SetUseSafeArea(actualSafeAreaEnabled);

				// A visible status bar maps to StatusBarHiddenMode.False, a hidden one to True.
				StatusBarHiddenMode actualStatusBarVisible = PageAttachedProperties.GetActualIsStatusBarVisible(page) ? StatusBarHiddenMode.False : StatusBarHiddenMode.True;
				Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetPrefersStatusBarHidden(page, actualStatusBarVisible);
			}

			// Hande child pages of the tabbed pages
			if (page is TabbedPage tabbedPage)
			{
				foreach (Page child in tabbedPage.Children)
				{
					UpdateFormsProperties(child);
				}
			}
		}

		/// <summary>
		/// On iOS an object editor page decides whether the swipe-back gesture is cancelled.
		/// </summary>
		public override bool CanceliOSBackGesture()
		{
			if (CurrentPage is ObjectEditorPage objectEditorPage)
			{
				return objectEditorPage.OnBackRequested();
			}

			return base.CanceliOSBackGesture();
		}

		/// <summary>
		/// Lets the popped page's controller react, and forgets the opened page if that was the one
		/// popped.
		/// </summary>
		void MainDetailPage_Popped(object sender, NavigationEventArgs e)
		{
			if (e.Page.GetValue(PageAttachedProperties.ControllerProperty) is PageController controller)
			{
				controller.OnPopped();
			}

			if (e.Page == _openedPage)
			{
				ResetOpenedPage();
			}
		}

		void MainDetailPage_PoppedToRoot(object sender, NavigationEventArgs e)
		{
			// Clear open page values
			ResetOpenedPage();
		}

		protected override bool OnBackButtonPressed()
		{
			// The page's controller gets the first chance; returning true consumes the back press.
			PageController controller = (PageController)CurrentPage.GetValue(PageAttachedProperties.ControllerProperty);

			if (controller != null)
			{
				if (controller.OnBackButtonPressed())
				{
					return true;
				}
			}

			return base.OnBackButtonPressed();
		}

		/// <summary>
		/// Takes no lock; a page with a controller hands the push, device context and reset flag to
		/// that controller, others are pushed directly, and the cached page is returned either way.
		/// </summary>
		public async Task<Page> PushAsync(string fileName, string deviceContext = null, bool resetContextStack = false)
		{
			Page page = GetPage(fileName);

			PageController controller = (PageController)page.GetValue(PageAttachedProperties.ControllerProperty);

			// If it is a device details page - old style
			if (controller != null)
			{
				await controller.PushAsync(deviceContext, resetContextStack);
			}
			else
			{
				await PushAsync(page);
			}

			return page;
		}

		protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			// On each CurrentPage change the bars, the published page variables and the idle timer
			// are updated.
			if (propertyName == nameof(CurrentPage))
			{
				App.Current.Manager.UpdateBackgroundAndBars();
				UpdateCurrentPageVariables();
				App.Current.IdleTimerChange();
			}
		}

		public PageController GetCurrentPageController()
		{
			return CurrentPage?.GetValue(PageAttachedProperties.ControllerProperty) as PageController;
		}

		/// <summary>
		/// Runs as async void; failures writing "CurrentPage.FileName" and "CurrentPage.Title" are
		/// swallowed so a property change never throws.
		/// </summary>
		async void UpdateCurrentPageVariables()
		{
			if (CurrentPage != null)
			{
				if (CurrentPage.GetValue(PageAttachedProperties.ControllerProperty) is PageController pageController)
				{
					try
					{
						await DeviceService.Current.SetVariableValueAsync("CurrentPage.FileName", pageController.FileName);
						await DeviceService.Current.SetVariableValueAsync("CurrentPage.Title", pageController.Title);
					}
					catch
					{
					}
				}
			}
		}

		public void UpdateAlexaButtonVisibility()
		{
			// Only cached collection pages are updated; pages never built stay untouched.
			foreach (var page in _pages.Values.OfType<Views.HRGroupCollectionPage>())
			{
				page.UpdateAlexaButtonVisibility();
			}
		}

		string GetNameFromFileName(string fileName)
		{
			// Drops the last five characters, so "Main.json" becomes "Main"; null and names of
			// five characters or fewer come back unchanged.
			if (fileName?.Length > 5)
			{
				return fileName.Substring(0, fileName.Length - 5);
			}

			return fileName;
		}
	}
}
