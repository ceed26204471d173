/*
 * Switches the designer between a group-collection view, a root tabbed page and a single content
 * page, and holds the view model's small command handlers. Opening a root page or group collection
 * first clears the bindings left by the previous root, then rebuilds them with BindPropertyToRoot.
 * Each rebuilt value comes from a multi-binding over the design surface, the root tabbed page and
 * the start page. OpenContentPage saves and unloads the page on the design surface before loading
 * the next XML file, and refreshes the brush resources before the load. LoadTabbedPage reads
 * tabbed pages recursively, down to two levels below the root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using ICSharpCode.WpfDesign.Designer;
using AlveMex.App;
using AlveMex.Controls;
using AlveMex.Data;
using AlveMex.Design;
using Microsoft.Win32;
using Path = System.IO.Path;
using AlveMex.Designer.Data;
using Binding = System.Windows.Data.Binding;
using MultiBinding = System.Windows.Data.MultiBinding;

namespace AlveMex
{
	public partial class AppViewModel : DependencyObject
	{
		private void OpenGroupCollection(GroupCollection groupCollection)
		{
			if (RootTabbedPage != null)
			{
				// Runs while RootTabbedPage is still set, because it is cleared further down.
				DeleteTabbedPageProperties(RootTabbedPage);
				SetViewProperties();
			}

			UnloadAndSaveDesigner();
			RootPageName = null;
			BindingOperations.ClearBinding(this, AppViewModel.IsAppBarVisibleProperty);
			BindingOperations.ClearBinding(this, AppViewModel.IsStatusBarVisibleProperty);
			BindingOperations.ClearBinding(this, AppViewModel.IsNavigationBarVisibleProperty);
			BindingOperations.ClearBinding(this, AppViewModel.IsSafeAreaEnabledProperty);
			BindingOperations.ClearBinding(this, AppViewModel.BackgroundImageProperty);
			BindingOperations.ClearBinding(this, AppViewModel.TitleProperty);
			BindingOperations.ClearBinding(this, AppViewModel.PrimaryCommandsProperty);
			// With RootTabbedPage null here, BindPropertyToRoot below adds no root-page source, so
			// each value comes only from the design surface (if loaded) and the start page.
			RootTabbedPage = null;
			BottomTabs = null;
			TopTabs = null;
			IsContentPageLoaded = false;
			IsXamlControl = false;
			IsXamlDesignEnabled = false;
			BottomTabsVisible = false;
			CurrentGroupCollection = groupCollection;
			TopTabs = groupCollection.Groups;
			TopTabsVisible = true;
			// BackgroundImage is cleared above but not rebound here, unlike in OpenNewRootPage.
			BindPropertyToRoot(AppViewModel.IsAppBarVisibleProperty, new VisibilityConverter2());
			BindPropertyToRoot(AppViewModel.IsStatusBarVisibleProperty, new VisibilityConverter2());
			BindPropertyToRoot(AppViewModel.IsNavigationBarVisibleProperty, new VisibilityConverter2());
			BindPropertyToRoot(AppViewModel.IsSafeAreaEnabledProperty, new VisibilityConverter2());
			// The title follows the group collection's PageTitle, not a page's Title.
			BindingOperations.SetBinding(this, AppViewModel.TitleProperty, new Binding(nameof(GroupCollection.PageTitle))
			{
				Source = groupCollection
			});
			IsGroupCollectionPageOpen = true;
		}

		public void OpenContentPage(string pageName)
		{
			XamlDesignService.ClearSelection();

			// The page is saved under its old name before the surface is unloaded. Resetting
			// currentPageName keeps a later call from saving it again.
			if (currentPageName != null)
			{
				SavePage(currentPageName);
				XamlDesignService.Unload();
				currentPageName = null;
				CollectGarbage();
			}

			// Cleared first so the previous page's commands do not remain when the new root is not
			// a ContentPage.
			BindingOperations.ClearBinding(this, PrimaryCommandsProperty);
			string filePath = GetPagePath(pageName);
			UIElement rootControl;
			bool isXamlControl;

			// When the file is missing, nothing is loaded and currentPageName stays null. The
			// flags below are then derived from whatever root the surface still holds, if any.
			if (File.Exists(filePath))
			{
				DesignType = DesignType.Page;
				using var rd = XmlReader.Create(filePath);
				// Resources are pushed into PageBase.CustomResources before Load so the page's
				// brush references can resolve.
				UpdateResources();
				XamlDesignService.Load(rd);
				currentPageName = pageName;
				OnDesignChanged(EventArgs.Empty);
			}

			// The null-conditional chain yields null when there is no surface, context or root
			// item, and then every flag below becomes false.
			rootControl = XamlDesignService.GetDesignSurface()?.DesignContext?.RootItem?.View;
			isXamlControl = rootControl is Tile;
			IsContentPageLoaded = rootControl is AlveMex.Controls.ContentPage;
			IsXamlControl = isXamlControl;
			IsXamlDesignEnabled = IsContentPageLoaded || IsXamlControl;

			if (IsContentPageLoaded)
			{
				// The app bar shows the primary commands of the content page on the design surface.
				BindingOperations.SetBinding(this, PrimaryCommandsProperty, new Binding(nameof(AlveMex.Controls.ContentPage.PrimaryCommands))
				{
					Source = rootControl
				});
			}
		}

		public void OpenNewRootPage(string fileName, bool isFromNavigationPane = false)
		{
			// The name "Configuration" is not a file. It selects the start page, opens the
			// navigation pane and returns without touching the current root.
			if (fileName == "Configuration")
			{
				SetSelectedObject(StartPage);
				IsNavigationPaneOpen = true;
				IsXamlControl = false;
				return;
			}

			// Reopening the current root page changes nothing.
			if (fileName == RootPageName)
			{
				return;
			}

			if (RootTabbedPage != null)
			{
				DeleteTabbedPageProperties(RootTabbedPage);
				SetViewProperties();
			}

			IsContentPageLoaded = false;
			IsXamlControl = false;
			IsXamlDesignEnabled = false;
			BindingOperations.ClearBinding(this, PrimaryCommandsProperty);
			BindingOperations.ClearBinding(this, AppViewModel.IsAppBarVisibleProperty);
			BindingOperations.ClearBinding(this, AppViewModel.IsStatusBarVisibleProperty);
			BindingOperations.ClearBinding(this, AppViewModel.IsNavigationBarVisibleProperty);
			BindingOperations.ClearBinding(this, AppViewModel.IsSafeAreaEnabledProperty);
			BindingOperations.ClearBinding(this, AppViewModel.BackgroundImageProperty);
			BindingOperations.ClearBinding(this, AppViewModel.TitleProperty);
			RootPageName = fileName;
			// A null result (missing file or non-tabbed root) makes the title bind to the design
			// surface below instead of the tabbed page.
			RootTabbedPage = LoadTabbedPage(fileName, 0);
			RefreshTabs();

			// IsXamlControl was cleared above, so these bindings are skipped only if something in
			// between, such as RefreshTabs, set it again.
			if (!IsXamlControl)
			{
				BindPropertyToRoot(AppViewModel.IsAppBarVisibleProperty, new VisibilityConverter2());
				BindPropertyToRoot(AppViewModel.IsStatusBarVisibleProperty, new VisibilityConverter2());
				BindPropertyToRoot(AppViewModel.IsNavigationBarVisibleProperty, new VisibilityConverter2());
				BindPropertyToRoot(AppViewModel.IsSafeAreaEnabledProperty, new VisibilityConverter2());
				BindPropertyToRoot(AppViewModel.BackgroundImageProperty, new BackgroundImageConverter());
			}

			if (RootTabbedPage != null)
			{
				BindingOperations.SetBinding(this, TitleProperty, new Binding(nameof(PageControlBase.Title))
				{
					Source = RootTabbedPage
				});
			}
			else
			{
				BindingOperations.SetBinding(this, TitleProperty, new Binding(nameof(GroupCollection.PageTitle))
				{
					Source = XamlDesignService.GetDesignSurface()
				});
			}

			// Calls from the navigation pane keep the pane and its selection as they are.
			if (!isFromNavigationPane)
			{
				SelectedNavigationItem = null;
				CloseNavigationPane();
				SelectRootPageObject();
			}

			IsGroupCollectionPageOpen = false;
		}

		/// <summary>
		/// Binds the property of the same name on each source, then adds StartPage last. For
		/// sources {a, b} the converter receives [a.X, b.X, StartPage.X].
		/// </summary>
		private void BindPropertyToSources(DependencyProperty dp, IMultiValueConverter converter, object[] sources)
		{
			MultiBinding multiBinding = new MultiBinding()
			{
				Converter = converter
			};

			foreach (var source in sources)
			{
				multiBinding.Bindings.Add(new Binding(dp.Name)
				{
					Source = source
				});
			}

			multiBinding.Bindings.Add(new Binding(dp.Name)
			{
				Source = StartPage
			});
			BindingOperations.SetBinding(this, dp, multiBinding);
		}

		/// <summary>
		/// Sources are added in the order design surface, root tabbed page, start page, so the
		/// converter gets one to three values. StartPage's value is always last. The surface path
		/// joins the name "CurrentDesignSurface" with the property name, e.g.
		/// CurrentDesignSurfaceIsAppBarVisible.
		/// </summary>
		private void BindPropertyToRoot(DependencyProperty dp, IMultiValueConverter converter)
		{
			MultiBinding multiBinding = new MultiBinding() { Converter = converter };

			if (XamlDesignService.IsLoaded)
			{
				multiBinding.Bindings.Add(new Binding(nameof(App.DesignerExtensions.CurrentDesignSurface) + dp.Name)
				{
					Source = XamlDesignService.GetDesignSurface()
				});
			}

			if (RootTabbedPage != null)
			{
				multiBinding.Bindings.Add(new Binding(dp.Name)
				{
					Source = RootTabbedPage
				});
			}

			multiBinding.Bindings.Add(new Binding(dp.Name)
			{
				Source = StartPage
			});
			BindingOperations.SetBinding(this, dp, multiBinding);
		}

		public void CloseNavigationPane()
		{
			IsNavigationPaneOpen = false;
		}

		public void SelectNavigationPage()
		{
			SetSelectedObject(StartPage);
		}

		/// <summary>
		/// Without a tabbed root, the root element of the XAML surface is selected instead and XAML
		/// focus is cleared.
		/// </summary>
		public void SelectRootPageObject()
		{
			if (RootTabbedPage != null)
			{
				SetSelectedObject(RootTabbedPage);
			}
			else
			{
				ResetSelectedObject();
				XamlDesignService.SelectRoot();
				SetXamlIsFocused(false);
			}
		}

		/// <summary>
		/// Builds a fresh key-to-brush dictionary from the project's SolidColorBrush entries. Other
		/// brush types are skipped, and a later entry with a repeated key overwrites an earlier
		/// one.
		/// </summary>
		public void UpdateResources()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();

			foreach (var brush in Brushes)
			{
				if (brush is AlveMex.Data.SolidColorBrush solidColorBrush)
				{
					Brush brush1;

					switch (solidColorBrush.Color)
					{
						// These three names map to fixed WPF colours. The opacity is formatted
						// with the invariant culture so the XAML gets "0.5", never "0,5".
						case "Highlight":
							brush1 = XamlReader.Parse("<SolidColorBrush " +
								"xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
								"xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" " +
								"Color=\"Blue\" Opacity=\"" + solidColorBrush.Opacity.ToString(CultureInfo.InvariantCulture) + "\" />") as Brush;
							break;
						case "TextHighlight":
							brush1 = XamlReader.Parse("<SolidColorBrush " +
								"xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
								"xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" " +
								"Color=\"LightBlue\" Opacity=\"" + solidColorBrush.Opacity.ToString(CultureInfo.InvariantCulture) + "\" />") as Brush;
							break;
						case "StatusBarBackground":
							brush1 = XamlReader.Parse("<SolidColorBrush " +
								"xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
								"xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" " +
								"Color=\"#FF181818\" Opacity=\"" + solidColorBrush.Opacity.ToString(CultureInfo.InvariantCulture) + "\" />") as Brush;
							break;
						default:
							// Other strings go through ColorConverter, e.g. "Red" or "#FF00FF00".
							// Any string it cannot parse falls back to Transparent instead of
							// throwing.
							try
							{
								brush1 = new System.Windows.Media.SolidColorBrush((Color)ColorConverter.ConvertFromString(solidColorBrush.Color));
							}
							catch
							{
								brush1 = new System.Windows.Media.SolidColorBrush(Colors.Transparent);
							}
							break;
					}

					dictionary[((ResourceBase)solidColorBrush).Key] = brush1;
				}
			}

			// Replaces the whole dictionary, so brushes removed from the project no longer
			// resolve.
			PageBase.CustomResources = dictionary;
		}

		/// <summary>
		/// Returns null when the file is missing or its root element is not a TabbedPage in
		/// Namespaces.AlveMexXaml. Call with hierarchy 0 for the root. Its tabs are loaded at
		/// level 1, and their tabs at level 2.
		/// </summary>
		private TabbedPage LoadTabbedPage(string pageName, int hierarchy)
		{
			string filePath = GetPagePath(pageName);

			if (!File.Exists(filePath))
			{
				return null;
			}

			DesignType = DesignType.Page;
			using var rd = XmlReader.Create(filePath);
			TabbedPage tabbedPage = null;
			// Skips the XML declaration and whitespace so the checks below see the root element.
			rd.MoveToContent();

			// Only a root element named TabbedPage in this namespace is deserialized. Any other
			// XML file returns null.
			if (rd.NamespaceURI == Namespaces.AlveMexXaml
				&& rd.LocalName == nameof(TabbedPage))
			{
				var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TabbedPage));
				tabbedPage = (TabbedPage)xmlSerializer.Deserialize(rd);
			}

			if (tabbedPage != null)
			{
				var hierarchy2 = hierarchy + 1;

				foreach (var tab in tabbedPage.Tabs)
				{
					// Trace: the root call (0) loads each tab at level 1, and those calls load
					// their tabs at level 2. A level-2 call loops with hierarchy2 = 3, which
					// matches no case, so nothing deeper is loaded. At level 2, a tab that is
					// itself a tabbed page has its Page and control cleared, which caps nesting at
					// two levels.
					switch (hierarchy2)
					{
						case 1:
							tab.TabbedPageControl = LoadTabbedPage(tab.Page, hierarchy2);
							break;
						case 2:
							tab.TabbedPageControl = LoadTabbedPage(tab.Page, hierarchy2);
							if (tab.TabbedPageControl != null)
							{
								tab.Page = null;
								tab.TabbedPageControl = null;
							}
							break;
					}
				}

				return tabbedPage;
			}

			return null;
		}

		private void AddNewTabCommand(object parameter)
		{
			AddNewTab();
		}

		/// <summary>
		/// Adding a tab needs a loaded root tabbed page.
		/// </summary>
		private bool CanAddNewTab(object parameter)
		{
			return RootTabbedPage != null;
		}

		private void AddNewMenuItemCommand(object parameter)
		{
			AddNewMenuItem();
		}

		private bool CanSelectStartPage(object parameter)
		{
			return StartPage != null;
		}

		private void OnAddAppBarButtonCommand(object parameter)
		{
			AddAppBarButton();
		}

		/// <summary>
		/// Enabled only while the surface root is a ContentPage, as set by OpenContentPage.
		/// </summary>
		private bool CanDesignContentPage(object parameter)
		{
			return IsContentPageLoaded;
		}

		private void AddNewPageCommand(object parameter)
		{
			AddNewPage(Pages, true, true);
		}

		private void OnCloseCommand(object parameter)
		{
			Close(true);
		}

		private void OnDeleteBottomTabCommand(object parameter)
		{
			DeleteBottomTab();
		}

		private void OnDeleteTopTabCommand(object parameter)
		{
			DeleteTopTab();
		}

		private void OnDeleteNavigationItemCommand(object parameter)
		{
			DeleteNavigationItem(SelectedNavigationItem);
		}

		private void OnDeleteAppBarButtonCommand(object parameter)
		{
			DeleteAppBarButton();
		}

		private void ShowHelpCommand(object parameter)
		{
			ShowHelp();
		}

		private void OnNewProjectCommand(object parameter)
		{
			NewProject();
		}

		private void OnOpenProjectCommand(object parameter)
		{
			OpenProject();
		}

		private void OnSaveCommand(object parameter)
		{
			Save();
		}

		private void OnSaveAsCommand(object parameter)
		{
			// A null argument is passed on to SaveAs unchanged.
			SaveAs(null);
		}

		private void OnStartDebuggingCommand(object parameter)
		{
			StartDebugging();
		}

		private void OnStopDebuggingCommand(object parameter)
		{
			StopDebugging();
		}

		private void OnQuickPublishCommand(object parameter)
		{
			QuickPublish();
		}

		/// <summary>
		/// Closing the window routes to ShutdownServices.
		/// </summary>
		private void CloseWindowCommand(object parameter)
		{
			ShutdownServices();
		}

		/// <summary>
		/// A name is free only when no device source has the same display name, compared in lower
		/// case so "Phone" and "phone" collide, and no Pages/&lt;name&gt;.xml file exists in the
		/// project directory.
		/// </summary>
		private bool IsDeviceNameAvailable(string name)
		{
			return !DeviceSources.Where(v => v.DisplayName.ToLower() == name.ToLower()).Any() &&
				!File.Exists(Path.Combine(ProjectDirectory, "Pages", name + ".xml"));
		}

		private void RaiseVariableNameUpdated()
		{
			OnVariableNameUpdated();
		}

		private void RaiseVariableNameChanged()
		{
			OnVariableNameUpdated();
		}

		private void ReloadNavigatePages()
		{
			RefreshNavigatePagesList();
		}
	}
}
