using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using AlveMex.App.Pages;
using AlveMex.App.Views;
using AlveMex.HeadlessHost;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>
    /// The app's jobs: start, side menu, navigation, fallback and a bound page, each on a
    /// project the app opens as the host opens it (AppRun: the host's platform services and manager).
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// Writes MainPage.xaml with a menu item per page, each page a content page of the given
        /// content, and Groups.xml when given (the project of AppRun otherwise).
        /// </summary>
        internal static void WritePages(AppRun run, Data.Groups groups, params (string Title, Data.BaseControl1 Content)[] pages)
        {
            var dir = Path.Combine(run.ProjectPath, "Pages");
            var ns = new XmlSerializerNamespaces();
            ns.Add("", Data.Namespaces.MicrosoftPresentation);
            ns.Add("x", Data.Namespaces.MicrosoftXaml);
            ns.Add("hr", Data.Namespaces.AlveMexXaml);
            Write(Path.Combine(dir, Data.Constants.StartPage), new Data.NavigationPage
            {
                Title = "Demo",
                MenuItems = new ObservableCollection<Data.NavigationItem>(pages.Select(p => new Data.NavigationItem { Title = p.Title, Page = p.Title + ".xaml" })),
            }, ns);
            foreach (var page in pages)
                Write(Path.Combine(dir, page.Title + ".xaml"), new Data.AlveMexContentPage { Title = page.Title, Content = page.Content }, ns);
            if (groups != null)
                Write(Path.Combine(run.ProjectPath, Data.Groups.FileName), groups, null);
        }

        private static void Write<T>(string file, T value, XmlSerializerNamespaces ns)
        {
            using (var stream = File.Create(file))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value, ns);
            }
        }

        internal static T OnLoop<T>(AppRun run, Func<T> read)
        {
            T value = default;
            run.OnMainLoop(() => value = read());
            return value;
        }

        internal static IEnumerable<Element> Views(Element element)
        {
            foreach (var child in element.LogicalChildren)
            {
                yield return child;
                foreach (var view in Views(child))
                    yield return view;
            }
        }

        private static MainPage Shell => AlveMex.App.App.Current.MainPage;

        private static Page Shown => Shell.Detail.CurrentPage;

        private static void TapMenu(string text) => Views(Shell.Flyout).OfType<Button>().Single(b => b.Text == text).SendClicked();

        [Fact]
        public async Task StartShowsTheFirstMenuPageAndTheSideMenuListsThePages()
        {
            await using var run = AppRun.CreateProject();
            WritePages(run, null,
                ("Home", new Data.Label { Text = "Welcome home" }),
                ("Lights", new Data.Label { Text = "Lights" }));
            await run.StartAsync();

            Assert.True(await AppRun.Until(() => OnLoop(run, () => Shown?.Title) == "Home"), "shown: " + OnLoop(run, () => Shown?.Title) + run.Screen);
            run.OnMainLoop(() =>
            {
                Assert.Equal(new[] { "Home.xaml", "Lights.xaml" }, Shell.Flyout.MenuItems);
                var menu = Views(Shell.Flyout).OfType<Button>().Select(b => b.Text).ToList();
                Assert.Equal(new[] { "Home", "Lights", "Settings" }, menu);
                Assert.Single(Shell.Detail.Navigation.NavigationStack);
                Assert.Contains(Views(Shown).OfType<ExtendedLabel>(), l => l.Text == "Welcome home");
            });
        }

        [Fact]
        public async Task MenuTapReplacesThePageAGroupPageOpensAndBackPops()
        {
            var collection = new Data.GroupCollection { Name = "Rooms", Groups = new Data.ExtendedObservableCollection<Data.Group>() };
            collection.Groups.Add(new Data.Group { Name = "Kitchen", Devices = new Data.ExtendedObservableCollection<Data.GroupDevice>() });
            var groups = new Data.Groups();
            groups.Collections.Add(collection);
            await using var run = AppRun.CreateProject();
            WritePages(run, groups, ("Home", new Data.Label { Text = "Welcome home" }), ("Lights", new Data.Label { Text = "Lights" }));
            await run.StartAsync();

            // The group collections come first in the menu, so the collection page is shown first.
            Assert.True(await AppRun.Until(() => OnLoop(run, () => Shown is HRGroupCollectionPage)), "shown: " + OnLoop(run, () => Shown?.Title) + run.Screen);
            Assert.Equal(new[] { "Groups/Rooms", "Home.xaml", "Lights.xaml" }, OnLoop(run, () => Shell.Flyout.MenuItems));

            // A group's button opens "Groups/Rooms/Kitchen" on top of the collection page.
            run.OnMainLoop(() => Views(Shown).OfType<Button>().Single(b => b.Text == "Kitchen").SendClicked());
            Assert.True(await AppRun.Until(() => OnLoop(run, () => Shown is HRGroupPage page && page.Data.Name == "Kitchen")), "group page" + run.Screen);
            Assert.Equal(2, OnLoop(run, () => Shell.Detail.Navigation.NavigationStack.Count));

            // The phone's back button pops it.
            Assert.True(OnLoop(run, () => Shell.SendBackButtonPressed()));
            Assert.True(await AppRun.Until(() => OnLoop(run, () => Shown is HRGroupCollectionPage && Shell.Detail.Navigation.NavigationStack.Count == 1)), "popped");

            // A menu tap replaces the root page.
            run.OnMainLoop(() => TapMenu("Lights"));
            Assert.True(await AppRun.Until(() => OnLoop(run, () => Shown?.Title == "Lights" && Shell.Detail.Navigation.NavigationStack.Count == 1)), "menu tap: " + OnLoop(run, () => Shown?.Title));
        }

        [Fact]
        public async Task AGroupPageShowsItsDevicesByTheirDisplayName()
        {
            var source = new Data.VirtualDevice { Name = "Virtual1" };
            source.Devices.Add(new Data.Device { Id = "Lamp", Name = "Virtual1.LampDevice", DisplayName = "Desk Lamp" });
            var collection = new Data.GroupCollection { Name = "Rooms", Groups = new Data.ExtendedObservableCollection<Data.Group>() };
            collection.Groups.Add(new Data.Group { Name = "Kitchen", Devices = new Data.ExtendedObservableCollection<Data.GroupDevice> { new Data.GroupDevice { DeviceName = "Virtual1.LampDevice" } } });
            var groups = new Data.Groups();
            groups.Collections.Add(collection);
            await using var run = AppRun.CreateProject(source);
            WritePages(run, groups, ("Home", new Data.Label { Text = "Welcome home" }));
            await run.StartAsync();

            // Groups.xml holds only the device's name; the loaded group device is joined to the device itself.
            Assert.True(await AppRun.Until(() => OnLoop(run, () => Shown is HRGroupCollectionPage)), "shown: " + OnLoop(run, () => Shown?.Title) + run.Screen);
            run.OnMainLoop(() => Views(Shown).OfType<Button>().Single(b => b.Text == "Kitchen").SendClicked());
            Assert.True(await AppRun.Until(() => OnLoop(run, () => Shown is HRGroupPage && Views(Shown).OfType<Button>().Any())), "group page" + run.Screen);
            Assert.Equal(new[] { "Desk Lamp" }, OnLoop(run, () => Views(Shown).OfType<Button>().Select(b => b.Text).ToArray()));
        }

        [Fact]
        public async Task AProjectWithNoPagesShowsTheSettingsPage()
        {
            await using var run = AppRun.CreateProject();
            Directory.Delete(Path.Combine(run.ProjectPath, "Pages"), true);
            await run.StartAsync();

            // Not the business edition: no login page, so the settings page.
            Assert.True(await AppRun.Until(() => OnLoop(run, () => Shown != null && Shown == AlveMex.App.App.Current.SettingsPage)), "shown: " + OnLoop(run, () => Shown?.GetType().Name) + run.Screen);
            Assert.Null(OnLoop(run, () => AlveMex.App.App.Current.LoginPage));
        }

        [Fact]
        public async Task AStartPageWithoutIdleDimLeavesTheScreenUndimmedWhenIdle()
        {
            // AppRun's start page leaves IdleDim at its default, False.
            await using var run = AppRun.CreateProject();
            await run.StartAsync();

            Assert.True(await AppRun.Until(() => run.CommService.GetVariableValue("App.IsIdle") == "True"), "App.IsIdle after the idle timeout" + run.Screen);
            Assert.False(OnLoop(run, () => (bool)typeof(AlveMex.App.App).GetField("_idleDimEnabled", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(AlveMex.App.App.Current)));
        }

        [Fact]
        public async Task ALegacyProjectUsingTheSafeAreaKeepsItOnTheNavigationPage()
        {
            await using var run = AppRun.CreateProject();
            // Page groups in Project.xml and no Pages.xml: the start upgrades the project and writes MainPage.xaml.
            Write(Path.Combine(run.ProjectPath, Data.Project.FileName), new Data.Project { PageGroups = new ObservableCollection<Data.PageGroup>(), UseSafeArea = true }, null);
            var project = Data.Project.Current;
            try
            {
                await run.StartAsync();

                var page = (Data.NavigationPage)new XmlSerializer(typeof(Data.NavigationPage)).Deserialize(new StringReader(AppRun.ReadFile(Path.Combine(run.ProjectPath, "Pages", Data.Constants.StartPage))));
                Assert.Equal(Data.BarVisible.True, page.IsSafeAreaEnabled);
            }
            finally
            {
                // Project.xml's project stays current after the run; the next test's project has none.
                typeof(Data.Project).GetProperty(nameof(Data.Project.Current)).SetValue(null, project);
            }
        }

        [Fact]
        public async Task ALegacyGroupOfSeveralPagesPutsItsTabPageFirstInItsFolder()
        {
            await using var run = AppRun.CreateProject();
            var group = new Data.PageGroup("Lights", "All Lights");
            foreach (var name in new[] { "Hall", "Porch" })
            {
                group.Pages.Add(new Data.PageLink { Name = name, FileName = name + ".xaml" });
                File.WriteAllText(Path.Combine(run.ProjectPath, "Pages", name + ".xaml"), "<Page xmlns=\"http://schemas.thealvemex.com/winfx/2015/xaml\" />");
            }
            Write(Path.Combine(run.ProjectPath, Data.Project.FileName), new Data.Project { PageGroups = new ObservableCollection<Data.PageGroup> { group } }, null);
            var project = Data.Project.Current;
            try
            {
                await run.StartAsync();

                var references = (Data.PageReferences)new XmlSerializer(typeof(Data.PageReferences)).Deserialize(new StringReader(AppRun.ReadFile(Path.Combine(run.ProjectPath, Data.PageReferences.FileName))));
                var folder = references.References.OfType<Data.PageFolder>().Single(f => f.Name == "Lights");
                Assert.Equal(new[] { "AllLights.xaml", "Hall.xaml", "Porch.xaml" }, folder.Pages.OfType<Data.PageReference>().Select(p => p.FileName));
            }
            finally
            {
                typeof(Data.Project).GetProperty(nameof(Data.Project.Current)).SetValue(null, project);
            }
        }

        [Fact]
        public async Task TappingAButtonSetsTheVariableItsLabelShows()
        {
            var device = new Data.VirtualDevice { Name = "Virtual1" };
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual1.Lamp" });
            await using var run = AppRun.CreateProject(device);
            WritePages(run, null, ("Lights", new Data.StackPanel
            {
                Items = new List<Data.BaseControl1>
                {
                    new Data.Label { Text = "{Binding Virtual1.Lamp}" },
                    new Data.Button
                    {
                        Text = "Lamp on",
                        Triggers = new List<Data.TriggerBase>
                        {
                            new Data.EventTrigger { Event = "Clicked", Actions = new List<Data.ActionBase> { new Data.DataAction { Binding = "{Binding Virtual1.Lamp}", Value = "On" } } },
                        },
                    },
                },
            }));
            await run.StartAsync();
            Assert.True(await AppRun.Until(() => OnLoop(run, () => Shown?.Title) == "Lights"), "shown: " + OnLoop(run, () => Shown?.Title) + run.Screen);

            // The host's screen on the app's main loop, fed the commands a user types.
            var loop = OnLoop(run, () => (MainLoop)SynchronizationContext.Current);
            var output = new StringWriter();
            new ConsoleScreen(loop, new StringReader("tap Lamp on\nshow\n"), output).Run(Task.CompletedTask);

            Assert.True("On" == run.CommService.GetVariableValue("Virtual1.Lamp"), output + run.Screen);
            Assert.Contains("ExtendedLabel \"On\"", output.ToString());
        }

        [Fact]
        public async Task AnIncrementButtonAddsToADecimalValueUnderACommaCulture()
        {
            var device = new Data.VirtualDevice { Name = "Virtual1" };
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual1.Level", DefaultValue = "2.5" });
            await using var run = AppRun.CreateProject(device);
            WritePages(run, null, ("Lights", new Data.StackPanel
            {
                Items = new List<Data.BaseControl1>
                {
                    new Data.Button
                    {
                        Text = "Up",
                        Triggers = new List<Data.TriggerBase>
                        {
                            new Data.EventTrigger { Event = "Clicked", Actions = new List<Data.ActionBase> { new Data.DataAction { Binding = "{Binding Virtual1.Level}", Operator = "+=", Value = "1" } } },
                        },
                    },
                },
            }));
            await run.StartAsync();
            Assert.True(await AppRun.Until(() => OnLoop(run, () => Shown?.Title) == "Lights"), "shown: " + OnLoop(run, () => Shown?.Title) + run.Screen);

            // A phone whose culture writes decimals with a comma and groups with a point.
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            var loop = OnLoop(run, () => (MainLoop)SynchronizationContext.Current);
            var culture = OnLoop(run, () => { var was = CultureInfo.CurrentCulture; CultureInfo.CurrentCulture = comma; return was; });
            try
            {
                var output = new StringWriter();
                new ConsoleScreen(loop, new StringReader("tap Up\n"), output).Run(Task.CompletedTask);
                Assert.True(await AppRun.Until(() => run.CommService.GetVariableValue("Virtual1.Level") != "2.5"), output + run.Screen);
                Assert.Equal("3.5", run.CommService.GetVariableValue("Virtual1.Level"));
            }
            finally
            {
                OnLoop(run, () => CultureInfo.CurrentCulture = culture);
            }
        }
    }
}
