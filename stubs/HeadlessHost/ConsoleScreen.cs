// Stand-in for the phone's screen: prints the page on screen as text and carries out taps, settings, menu and back from console lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AlveMex.HeadlessHost
{
    public class ConsoleScreen
    {
        readonly MainLoop _loop;
        readonly TextReader _input;
        readonly TextWriter _output;
        readonly Queue<Dialog> _dialogs = new Queue<Dialog>();
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        readonly ConditionalWeakTable<Xamarin.Forms.Extended.MediaElement, Playback> _playbacks = new ConditionalWeakTable<Xamarin.Forms.Extended.MediaElement, Playback>();
        List<Page> _shownPages = new List<Page>();
        Page _laidOutRoot;

        public ConsoleScreen(MainLoop loop, TextReader input, TextWriter output)
        {
            _loop = loop;
            _input = input;
            _output = TextWriter.Synchronized(output);
            _loop.Idle = UpdateShownPages;

            // What the platform does for Page.DisplayAlert, DisplayActionSheet and DisplayPromptAsync.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
                Alert(args.Title, args.Message, args.Accept, args.Cancel).ContinueWith(t => args.SetResult(t.Result == true)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) =>
                Choose(args.Title, args.Cancel, args.Destruction, args.Buttons).ContinueWith(t => args.SetResult(t.Result)));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) =>
                Input(args.Title + (string.IsNullOrEmpty(args.Message) ? "" : ": " + args.Message), args.Placeholder, args.Accept, args.Cancel).ContinueWith(t => args.SetResult(t.Result)));
        }

        /// <summary>
        /// Raised on the main loop before each tap, set, menu or back, as a touch on the phone.
        /// </summary>
        public event Action UserInteraction;

        public void WriteLine(string text) => _output.WriteLine(text);

        public void Toast(string text) => WriteLine("Toast: " + text);

        /// <summary>
        /// The next line answers: the accept text gives true, the cancel text false, "back" (the
        /// phone's back button) null. With no cancel button any line accepts.
        /// </summary>
        public Task<bool?> Alert(string title, string message, string accept, string cancel)
        {
            var buttons = string.Join(" | ", new[] { accept, cancel }.Where(b => !string.IsNullOrEmpty(b)));
            return Ask<bool?>("Alert: " + Join(title, message) + " [" + buttons + "]", (line, answer) =>
            {
                if (Is(line, accept) || string.IsNullOrEmpty(cancel) && !Is(line, "back")) answer(true);
                else if (Is(line, cancel)) answer(false);
                else if (Is(line, "back")) answer(null);
                else return false;
                return true;
            });
        }

        /// <summary>
        /// The next line is the text; the cancel text gives null.
        /// </summary>
        public Task<string> Input(string title, string placeholder, string accept, string cancel)
        {
            return Ask<string>("Input: " + title + (string.IsNullOrEmpty(placeholder) ? "" : " (" + placeholder + ")") + " [type the text | " + (cancel ?? "back") + "]", (line, answer) =>
            {
                answer(Is(line, cancel ?? "back") ? null : line);
                return true;
            });
        }

        /// <summary>
        /// The next line is a button's text or number.
        /// </summary>
        public Task<string> Choose(string title, string cancel, string destruction, IEnumerable<string> buttons)
        {
            var choices = new[] { destruction }.Concat(buttons ?? Enumerable.Empty<string>()).Concat(new[] { cancel }).Where(b => b != null).ToList();
            var list = string.Join(" | ", choices.Select((c, i) => (i + 1) + " " + c));
            return Ask<string>("Choose: " + title + " [" + list + "]", (line, answer) =>
            {
                var choice = int.TryParse(line, out int n) && n >= 1 && n <= choices.Count ? choices[n - 1] : choices.FirstOrDefault(c => Is(line, c));
                if (choice == null)
                    return false;
                answer(choice);
                return true;
            });
        }

        Task<T> Ask<T>(string prompt, Func<string, Action<T>, bool> tryAnswer)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_dialogs)
                _dialogs.Enqueue(new Dialog { Prompt = prompt, TryAnswer = line => tryAnswer(line, result.SetResult) });
            WriteLine(prompt);
            return result.Task;
        }

        /// <summary>
        /// Reads commands, one a line, until "quit" or the end of the input, once the start is done
        /// or asks something. A pending dialog takes the next line as its answer. Returns the exit code.
        /// </summary>
        public int Run(Task started)
        {
            var waited = Stopwatch.StartNew();
            while (!started.IsCompleted && !HasDialog() && waited.Elapsed < TimeSpan.FromSeconds(30))
                Thread.Sleep(10);
            while (true)
            {
                _loop.WaitIdle(TimeSpan.FromMilliseconds(300), TimeSpan.FromSeconds(10), HasDialog);
                var line = _input.ReadLine();
                if (line == null)
                    return 0;
                line = line.Trim();

                Dialog dialog;
                lock (_dialogs)
                    dialog = _dialogs.Count > 0 ? _dialogs.Peek() : null;
                if (dialog != null)
                {
                    bool answered = false;
                    _loop.Invoke(() => answered = dialog.TryAnswer(line));
                    if (answered)
                        lock (_dialogs) _dialogs.Dequeue();
                    else
                        WriteLine("Not an answer to: " + dialog.Prompt);
                    continue;
                }
                if (line.Length == 0)
                    continue;

                var command = line.Split(' ', 2);
                var rest = command.Length > 1 ? command[1].Trim() : "";
                switch (command[0].ToLowerInvariant())
                {
                    case "quit":
                        return 0;
                    case "show":
                        _loop.Invoke(Show);
                        break;
                    case "tap":
                        _loop.Invoke(() => { UserInteraction?.Invoke(); Tap(Unquote(rest)); });
                        break;
                    case "set":
                        var (text, value) = SplitSetArguments(rest);
                        _loop.Invoke(() => { UserInteraction?.Invoke(); Set(text, value); });
                        break;
                    case "menu":
                        _loop.Invoke(() => { UserInteraction?.Invoke(); Menu(); });
                        break;
                    case "back":
                        _loop.Invoke(() => { UserInteraction?.Invoke(); Back(); });
                        break;
                    case "browse":
                        Browse(Unquote(rest));
                        break;
                    default:
                        WriteLine("Unknown command: " + line + " (show, tap <text or number>, set <text or number> <value>, browse [<url>], menu, back, quit)");
                        break;
                }
            }
        }

        bool HasDialog()
        {
            lock (_dialogs)
                return _dialogs.Count > 0;
        }

        void Show()
        {
            var chain = ShownChain();
            if (chain.Count == 0)
            {
                WriteLine("(no page)");
                return;
            }
            WriteLine("Screen: " + string.Join(" > ", chain.Select(p => Describe(BuildNode(p, false)))));
            var nodes = ScreenNodes(chain);
            // Each view that can be reached gets the number that tap and set take.
            var numbers = Flatten(nodes).Select((n, i) => (n, i + 1)).ToDictionary(p => p.n, p => p.Item2);
            foreach (var node in nodes)
                Print(node, 1, numbers);
        }

        void Tap(string text)
        {
            var node = Find(text, n => n.Tap != null);
            if (node == null)
                return;
            for (var n = node; n != null; n = n.Parent)
            {
                if (n.Tap != null)
                {
                    n.Tap();
                    return;
                }
            }
        }

        void Set(string text, string value)
        {
            var nodes = Flatten(ScreenNodes(ShownChain())).ToList();
            var index = IsNumber(text, nodes) ? int.Parse(text) - 1 : nodes.FindIndex(n => Matches(n, text));
            if (index < 0)
            {
                WriteLine("No view with text: " + text);
                return;
            }
            // The entry, switch or slider itself, or the first one after its label.
            var target = nodes.Skip(index).FirstOrDefault(n => n.Set != null);
            if (target == null)
            {
                WriteLine("Nothing to set at: " + text);
                return;
            }
            try
            {
                target.Set(value);
            }
            catch (FormatException)
            {
                WriteLine("Not a value for " + target.Type + ": " + value);
            }
        }

        void Menu()
        {
            var flyoutPage = ShownChain().OfType<FlyoutPage>().LastOrDefault();
            if (flyoutPage == null)
            {
                WriteLine("No side menu on this page");
                return;
            }
            flyoutPage.IsPresented = true;
            Show();
        }

        /// <summary>
        /// The phone's back button: an open side menu closes, else the top modal page or the page
        /// itself handles it, else a modal page is popped.
        /// </summary>
        void Back()
        {
            var app = Application.Current;
            var flyoutPage = ShownChain().OfType<FlyoutPage>().LastOrDefault(f => f.IsPresented);
            if (flyoutPage != null)
            {
                flyoutPage.IsPresented = false;
                return;
            }
            var modal = app?.MainPage?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    modal.Navigation.PopModalAsync();
                return;
            }
            if (app?.MainPage == null || !app.MainPage.SendBackButtonPressed())
                WriteLine("Nothing to go back to");
        }

        /// <summary>
        /// The platform's web view loads its source, or goes to the given URL: Navigating is
        /// raised before each address (the page may cancel it), a redirect is followed to the
        /// next, and Navigated is raised once the page has come.
        /// </summary>
        void Browse(string url)
        {
            WebView webView = null;
            _loop.Invoke(() =>
            {
                UserInteraction?.Invoke();
                webView = Flatten(ScreenNodes(ShownChain())).Select(n => n.Item).OfType<WebView>().LastOrDefault();
                if (string.IsNullOrEmpty(url))
                    url = (webView?.Source as UrlWebViewSource)?.Url;
            });
            if (webView == null || string.IsNullOrEmpty(url))
            {
                WriteLine(webView == null ? "No web view on this page" : "The web view has no address");
                return;
            }
            Load(webView, url);
        }

        void Load(WebView webView, string url)
        {
            while (url != null)
            {
                var source = new UrlWebViewSource { Url = url };
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
                _loop.Invoke(() => ((IWebViewController)webView).SendNavigating(navigating));
                if (navigating.Cancel)
                {
                    WriteLine("Web view: " + url + " (cancelled by the page)");
                    return;
                }
                var result = WebNavigationResult.Failure;
                string status, next = null;
                try
                {
                    using (var response = s_browser.Send(new HttpRequestMessage(HttpMethod.Get, url)))
                    {
                        status = (int)response.StatusCode + " " + response.ReasonPhrase;
                        if ((int)response.StatusCode / 100 == 3 && response.Headers.Location != null)
                            next = new Uri(new Uri(url), response.Headers.Location).ToString();
                        else if (response.IsSuccessStatusCode)
                            result = WebNavigationResult.Success;
                    }
                }
                catch (Exception ex)
                {
                    status = ex.Message;
                }
                WriteLine("Web view: " + url + " (" + status + ")");
                if (next == null)
                    _loop.Invoke(() =>
                    {
                        if (result == WebNavigationResult.Success)
                        {
                            _settingSource = true;
                            ((IElementController)webView).SetValueFromRenderer(WebView.SourceProperty, source);
                            _settingSource = false;
                        }
                        ((IWebViewController)webView).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, result));
                    });
                url = next;
            }
        }

        bool _settingSource;

        static readonly HttpClient s_browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };

        Node Find(string text, Func<Node, bool> wanted)
        {
            var all = Flatten(ScreenNodes(ShownChain())).ToList();
            var nodes = IsNumber(text, all) ? new List<Node> { all[int.Parse(text) - 1] } : all.Where(n => Matches(n, text)).ToList();
            if (nodes.Count == 0)
            {
                WriteLine("No view with text: " + text);
                return null;
            }
            var node = nodes.FirstOrDefault(n => Ancestors(n).Any(wanted));
            if (node == null)
                WriteLine("Nothing to tap at: " + text);
            return node;
        }

        /// <summary>
        /// The pages on screen, outermost first: the top modal page or the main page, then the
        /// side menu if it is open, else the detail, the current page of a navigation or tabbed page.
        /// </summary>
        List<Page> ShownChain()
        {
            var chain = new List<Page>();
            var app = Application.Current;
            var page = app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (page != null)
            {
                chain.Add(page);
                if (page is FlyoutPage flyoutPage)
                    page = flyoutPage.IsPresented ? flyoutPage.Flyout : flyoutPage.Detail;
                else if (page is NavigationPage navigationPage)
                    page = navigationPage.CurrentPage;
                else if (page is IPageContainer<Page> container)
                    page = container.CurrentPage;
                else
                    page = null;
            }
            return chain;
        }

        /// <summary>
        /// What a platform does as pages come on and off the screen: the pages shown get Appearing,
        /// those gone Disappearing, and a new root page is laid out to the screen size. Runs on the
        /// main loop whenever it has done its work.
        /// </summary>
        void UpdateShownPages()
        {
            var chain = ShownChain();
            // On a phone the side menu stays attached beside the detail.
            foreach (var flyoutPage in chain.OfType<FlyoutPage>().ToList())
                if (!chain.Contains(flyoutPage.Flyout))
                    chain.Insert(chain.IndexOf(flyoutPage) + 1, flyoutPage.Flyout);
            foreach (var page in chain)
                EnablePlatform(page);
            if (chain.Count > 0 && chain[0] != _laidOutRoot)
            {
                _laidOutRoot = chain[0];
                _laidOutRoot.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            }
            var gone = _shownPages.Where(p => !chain.Contains(p)).Reverse().ToList();
            var come = chain.Where(p => !_shownPages.Contains(p)).ToList();
            _shownPages = chain;
            foreach (var page in gone)
                page.SendDisappearing();
            foreach (var page in come)
                page.SendAppearing();
        }

        /// <summary>
        /// Marks the element and all below it as having a platform view, as renderers do; only
        /// then does a page show its alerts and do layouts measure.
        /// </summary>
        void EnablePlatform(Element element)
        {
            if (element is VisualElement visualElement && !visualElement.IsPlatformEnabled)
            {
                visualElement.IsPlatformEnabled = true;
                // A web view loads its source, and each source the app sets, as Browse does.
                if (element is WebView webView)
                {
                    Action load = () =>
                    {
                        if (!_settingSource && webView.Source is UrlWebViewSource source && !string.IsNullOrEmpty(source.Url))
                        {
                            var url = source.Url;
                            Task.Run(() => Load(webView, url));
                        }
                    };
                    webView.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == WebView.SourceProperty.PropertyName)
                            load();
                    };
                    load();
                }
                // As the phone's renderer: a refresh subscribes the frames of a frame source (RTSP) and starts it.
                if (element is Xamarin.Forms.Extended.MediaElement media)
                {
                    media.RefreshRequested += (s, e) => Play(media);
                    media.StopRequested += (s, e) =>
                    {
                        if (_playbacks.TryGetValue(media, out Playback playback))
                            playback.Source.FrameReceived -= playback.OnFrame;
                        media.TransportState = Xamarin.Forms.Extended.MediaTransportState.Stopped;
                    };
                    media.OnRendererLoaded();
                }
                // A grid's platform list reports the rows it shows (here all of them) as its items change.
                if (element is Xamarin.Forms.Extended.GridView grid)
                    grid.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(grid.ItemsSource) && grid.ItemsSource?.Count > 0)
                            grid.SendScroll(new Xamarin.Forms.Extended.ScrollEventArgs(0, grid.ItemsSource.Count, grid.ItemsSource.Count));
                    };
            }
            foreach (var child in element.LogicalChildren)
                EnablePlatform(child);
        }

        void Play(Xamarin.Forms.Extended.MediaElement media)
        {
            if (_playbacks.TryGetValue(media, out Playback old))
                old.Source.FrameReceived -= old.OnFrame;
            if (!(media.Source is Xamarin.Forms.Extended.MediaFrameSource source))
                return;
            var playback = new Playback { Source = source };
            _playbacks.AddOrUpdate(media, playback);
            source.FrameReceived += playback.OnFrame;
            source.Play();
            media.TransportState = Xamarin.Forms.Extended.MediaTransportState.Playing;
        }

        List<Node> ScreenNodes(List<Page> chain)
        {
            var nodes = new List<Node>();
            // The tool bar shows the items of every page in the chain.
            foreach (var page in chain)
                foreach (var item in page.ToolbarItems)
                    nodes.Add(BuildNode(item, true));
            foreach (var page in chain)
            {
                if (page is TabbedPage tabbedPage)
                {
                    foreach (var tab in tabbedPage.Children)
                    {
                        var tabNode = BuildNode(tab, false);
                        tabNode.Type = "Tab";
                        tabNode.Tap = () => tabbedPage.CurrentPage = tab;
                        nodes.Add(tabNode);
                    }
                }
            }
            var last = chain.LastOrDefault();
            if (last != null)
                nodes.AddRange(BuildNode(last, true).Children);
            return nodes;
        }

        Node BuildNode(object item, bool withChildren)
        {
            var node = new Node { Item = item, Type = item.GetType().Name, Visible = !(item is VisualElement ve) || ve.IsVisible };
            switch (item)
            {
                case Page page:
                    node.Text = page.Title;
                    break;
                case MenuItem menuItem:
                    node.Text = menuItem.Text;
                    node.Tap = () => ((IMenuItemController)menuItem).Activate();
                    break;
                case InputView input when PlatformServices.Property(item, "Placeholder") != null:
                    node.Text = PlatformServices.Property(item, "Placeholder").GetValue(item) as string;
                    node.Value = PlatformServices.Property(item, "Text")?.GetValue(item) as string;
                    node.Set = value =>
                    {
                        PlatformServices.Property(item, "Text").SetValue(item, value);
                        Invoke(input, "SendCompleted");
                    };
                    break;
                case Label label:
                    node.Text = label.Text ?? label.FormattedText?.ToString();
                    break;
                case WebView webView:
                    node.Value = (webView.Source as UrlWebViewSource)?.Url;
                    break;
                case Xamarin.Forms.Extended.MediaElement media:
                    node.Value = media.TransportState + (_playbacks.TryGetValue(media, out Playback playback) ? ", " + playback.Frames + " frames received, the last " + playback.LastSize + " bytes" : "");
                    break;
                case Xamarin.Forms.Extended.ColorPicker colorPicker:
                    // As its renderer: the colour (#RRGGBB) comes from the renderer, which then reports it.
                    var color = colorPicker.Color;
                    node.Value = $"#{(byte)(color.R * 255):X2}{(byte)(color.G * 255):X2}{(byte)(color.B * 255):X2}";
                    node.Set = value =>
                    {
                        if (value.Length != 7 || value[0] != '#' || !int.TryParse(value.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _))
                            throw new FormatException();
                        ((IElementController)colorPicker).SetValueFromRenderer(Xamarin.Forms.Extended.ColorPicker.ColorProperty, Color.FromHex(value));
                        colorPicker.SendColorChangedByRenderer();
                    };
                    break;
                case Xamarin.Forms.Extended.ColorTemperaturePicker temperaturePicker:
                    // The temperature in kelvin, likewise.
                    node.Value = temperaturePicker.Temperature.ToString(CultureInfo.InvariantCulture);
                    node.Set = value =>
                    {
                        ((IElementController)temperaturePicker).SetValueFromRenderer(Xamarin.Forms.Extended.ColorTemperaturePicker.TemperatureProperty, int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture));
                        temperaturePicker.SendTemperatureChangedByRenderer();
                    };
                    break;
                case Picker picker:
                    node.Text = picker.Title;
                    node.Value = picker.SelectedItem?.ToString();
                    node.Set = value =>
                    {
                        var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => Is(i, value)));
                        if (index < 0)
                            throw new FormatException();
                        picker.SelectedIndex = index;
                    };
                    break;
                case Xamarin.Forms.Extended.Selector selector:
                    // A combo box or grid shows its chosen item; a choice is made as on its platform list.
                    var items = selector.ItemsSource ?? new List<Xamarin.Forms.Extended.SelectorItem>();
                    node.Value = selector.SelectedIndex >= 0 && selector.SelectedIndex < items.Count ? items[selector.SelectedIndex].Text : null;
                    node.Set = value =>
                    {
                        var index = items.FindIndex(i => Is(i.Text, value) || Is(i.Value?.ToString(), value));
                        if (index < 0)
                            throw new FormatException();
                        ((IElementController)selector).SetValueFromRenderer(Xamarin.Forms.Extended.Selector.SelectedIndexProperty, index);
                    };
                    break;
                default:
                    node.Text = PlatformServices.Property(item, "Text")?.GetValue(item) as string;
                    SetValueAccess(node, item);
                    break;
            }
            if (item is Element element && !string.IsNullOrEmpty(element.AutomationId))
                node.Id = element.AutomationId;
            if (item is View view && node.Tap == null)
                node.Tap = TapAction(view);
            if (withChildren)
                foreach (var child in Children(item))
                {
                    child.Parent = node;
                    node.Children.Add(child);
                }
            return node;
        }

        /// <summary>
        /// Switches, check boxes, sliders and steppers (their own or extended kinds) by the
        /// property that holds their value.
        /// </summary>
        static void SetValueAccess(Node node, object item)
        {
            foreach (var name in new[] { "IsToggled", "IsChecked", "Value" })
            {
                var property = PlatformServices.Property(item, name);
                if (property == null || !property.CanWrite || property.PropertyType != typeof(bool) && property.PropertyType != typeof(double))
                    continue;
                node.Value = Convert.ToString(property.GetValue(item), CultureInfo.InvariantCulture);
                // As the platform's renderers: the value comes from the renderer (an extended
                // switch then raises Checked or Unchecked), a slider is dragged and reports the
                // change (SendValueChangedByRenderer of an extended slider) while moved and when let go.
                var bindable = (BindableProperty)item.GetType().GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null);
                node.Set = value =>
                {
                    object newValue = property.PropertyType == typeof(bool) ? ParseBool(value) : double.Parse(value, CultureInfo.InvariantCulture);
                    if (bindable == null || !(item is IElementController controller))
                    {
                        property.SetValue(item, newValue);
                        return;
                    }
                    if (newValue is bool)
                    {
                        controller.SetValueFromRenderer(bindable, newValue);
                        return;
                    }
                    (item as ISliderController)?.SendDragStarted();
                    controller.SetValueFromRenderer(bindable, newValue);
                    Invoke(item, "SendValueChangedByRenderer");
                    (item as ISliderController)?.SendDragCompleted();
                    Invoke(item, "SendValueChangedByRenderer");
                };
                return;
            }
        }

        /// <summary>
        /// A button is pressed, released and clicked; a view with a tap or click gesture is tapped.
        /// </summary>
        static Action TapAction(View view)
        {
            if (view.GetType().GetMethod("SendClicked", Type.EmptyTypes) != null)
                return () =>
                {
                    Invoke(view, "SendPressed");
                    Invoke(view, "SendReleased");
                    Invoke(view, "SendClicked");
                };
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null)
                return () => tap.SendTapped(view);
            var click = view.GestureRecognizers.OfType<ClickGestureRecognizer>().FirstOrDefault();
            if (click != null)
                return () => click.SendClicked(view, ButtonsMask.Primary);
            return null;
        }

        IEnumerable<Node> Children(object item)
        {
            if (item is ItemsView itemsView)
                return ItemNodes(itemsView);
            if (item is Element element && !(item is MultiPage<Page>) && !(item is FlyoutPage) && !(item is NavigationPage))
                return element.LogicalChildren.Select(c => BuildNode(c, true));
            return Enumerable.Empty<Node>();
        }

        /// <summary>
        /// There is no platform to realize the items of a collection view: each item gets the view
        /// of its template, kept for as long as the item is listed.
        /// </summary>
        IEnumerable<Node> ItemNodes(ItemsView itemsView)
        {
            var views = _itemViews.GetOrCreateValue(itemsView);
            var items = new List<object>();
            var nodes = new List<Node>();
            if (itemsView.ItemsSource == null)
                return nodes;
            var grouped = itemsView is GroupableItemsView groupable && groupable.IsGrouped;
            foreach (var entry in itemsView.ItemsSource)
            {
                if (grouped)
                {
                    nodes.Add(ItemNode(itemsView, views, entry, ((GroupableItemsView)itemsView).GroupHeaderTemplate, false));
                    items.Add(entry);
                    foreach (var groupItem in (IEnumerable)entry)
                    {
                        nodes.Add(ItemNode(itemsView, views, groupItem, itemsView.ItemTemplate, true));
                        items.Add(groupItem);
                    }
                }
                else
                {
                    nodes.Add(ItemNode(itemsView, views, entry, itemsView.ItemTemplate, true));
                    items.Add(entry);
                }
            }
            foreach (var old in views.Keys.Where(k => !items.Contains(k)).ToList())
                views.Remove(old);
            return nodes;
        }

        Node ItemNode(ItemsView itemsView, Dictionary<object, View> views, object item, DataTemplate template, bool tappable)
        {
            Node node;
            if (template == null)
            {
                node = new Node { Item = item, Type = "Item", Text = item?.ToString(), Visible = true };
            }
            else
            {
                if (!views.TryGetValue(item, out View view))
                {
                    var selected = template is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : template;
                    view = selected.CreateContent() as View;
                    view.BindingContext = item;
                    EnablePlatform(view);
                    views[item] = view;
                }
                node = BuildNode(view, true);
            }
            if (tappable && node.Tap == null)
                node.Tap = () => TapItem(itemsView, item);
            return node;
        }

        static void TapItem(ItemsView itemsView, object item)
        {
            if (itemsView is SelectableItemsView selectable)
            {
                if (selectable.SelectionMode == SelectionMode.Single)
                    selectable.SelectedItem = item;
                else if (selectable.SelectionMode == SelectionMode.Multiple && !selectable.SelectedItems.Contains(item))
                    selectable.SelectedItems.Add(item);
            }
            itemsView.GetType().GetMethod("SendItemClicked", new[] { typeof(object) })?.Invoke(itemsView, new[] { item });
        }

        void Print(Node node, int depth, Dictionary<Node, int> numbers)
        {
            WriteLine(new string(' ', depth * 2) + (numbers.TryGetValue(node, out int number) ? "[" + number + "] " : "") + Describe(node));
            if (node.Visible)
                foreach (var child in node.Children)
                    Print(child, depth + 1, numbers);
        }

        static string Describe(Node node)
        {
            var text = node.Type;
            if (!string.IsNullOrEmpty(node.Text))
                text += " \"" + node.Text.Replace("\n", "\\n") + "\"";
            if (node.Id != null)
                text += " #" + node.Id;
            if (node.Value != null)
                text += " = " + node.Value;
            if (!node.Visible)
                text += " (hidden)";
            return text;
        }

        static IEnumerable<Node> Flatten(IEnumerable<Node> nodes)
        {
            foreach (var node in nodes.Where(n => n.Visible))
            {
                yield return node;
                foreach (var child in Flatten(node.Children))
                    yield return child;
            }
        }

        static IEnumerable<Node> Ancestors(Node node)
        {
            for (var n = node; n != null; n = n.Parent)
                yield return n;
        }

        /// <summary>
        /// A whole number names the view that `show` numbered so.
        /// </summary>
        static bool IsNumber(string text, List<Node> nodes) => int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out int number) && number >= 1 && number <= nodes.Count;

        static bool Matches(Node node, string text) => Is(node.Text?.Trim(), text) || node.Id != null && Is(node.Id, text);

        static bool Is(string a, string b) => a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        static string Join(string title, string message) => string.IsNullOrEmpty(title) ? message : string.IsNullOrEmpty(message) ? title : title + ": " + message;

        static bool ParseBool(string value)
        {
            switch (value.ToLowerInvariant())
            {
                case "true": case "on": case "1": case "yes": return true;
                case "false": case "off": case "0": case "no": return false;
                default: throw new FormatException();
            }
        }

        static void Invoke(object target, string method) => target.GetType().GetMethod(method, Type.EmptyTypes)?.Invoke(target, null);

        static string Unquote(string text) => text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;

        /// <summary>
        /// `set "text" "value"`, `set "text" value`, or `set text value` with the last word as the value.
        /// </summary>
        static (string, string) SplitSetArguments(string rest)
        {
            if (rest.StartsWith("\""))
            {
                var end = rest.IndexOf('"', 1);
                if (end > 0)
                    return (rest.Substring(1, end - 1), Unquote(rest.Substring(end + 1).Trim()));
            }
            var space = rest.LastIndexOf(' ');
            return space < 0 ? (rest, "") : (rest.Substring(0, space).Trim(), rest.Substring(space + 1));
        }

        class Dialog
        {
            public string Prompt;
            public Func<string, bool> TryAnswer;
        }

        /// <summary>
        /// What a media element's frame source has sent it.
        /// </summary>
        class Playback
        {
            public Xamarin.Forms.Extended.MediaFrameSource Source;
            public int Frames;
            public int LastSize;

            public void OnFrame(object sender, Xamarin.Forms.Extended.VideoFrame frame)
            {
                LastSize = frame.FrameSegment.Count;
                Interlocked.Increment(ref Frames);
            }
        }

        class Node
        {
            public object Item;
            public string Type;
            public string Text;
            public string Id;
            public string Value;
            public bool Visible;
            public Action Tap;
            public Action<string> Set;
            public Node Parent;
            public List<Node> Children = new List<Node>();
        }
    }
}
