using AlveMex.App.Extensions;
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace AlveMex.App
{
    /// <summary>
    /// Builds the controllers of a page's elements from page data. Each element's attributes
    /// become the defaults of the controller's property of the same name (the multi-binding
    /// element "MultiBinding&lt;Name&gt;" wins over the attribute); the elements are registered
    /// in the page controller, which Initialize then starts.
    /// </summary>
    internal abstract class ViewBuilder<T> : ScenesBuilder where T : ContextControllerBase
    {
        private readonly string _fontFamily;

        public T PageController { get; }

        protected ViewBuilder(T pageController, string fontFamily)
        {
            PageController = pageController;
            _fontFamily = fontFamily;
            pageController.SetPageController(pageController);
        }

        /// <summary>
        /// Creates the controller of an element and of its children.
        /// </summary>
        protected ViewController Create(BaseControl1 data)
        {
            ViewController controller = CreateController(data);

            // The items written in the page start before the selector that shows them.
            if (controller is SelectorController selectorController)
            {
                foreach (var item in ((BaseSelector)data).Items ?? new List<ListItem>())
                {
                    var itemController = new ListItemController(selectorController.Selector, PageController);
                    Register(itemController, item);
                    SetDefaults(itemController, item);
                    selectorController.DefaultItems.Add(itemController.Item());
                }
            }

            Register(controller, data);
            SetDefaults(controller, data);

            if (!string.IsNullOrEmpty(_fontFamily) && string.IsNullOrEmpty(data.GetType().GetProperty("FontFamily")?.GetValue(data) as string))
                controller.SetPropertyDefault("FontFamily", CreatePropertyValue(_fontFamily));

            switch (data)
            {
                case Data.Grid grid:
                    var gridController = (GridController)controller;
                    foreach (var row in grid.RowDefinitions ?? new List<Data.RowDefinition>())
                    {
                        var rowController = new RowDefinitionController(PageController);
                        Register(rowController, row);
                        SetDefaults(rowController, row);
                        gridController.Control.RowDefinitions.Add(rowController.RowDefinition);
                    }
                    foreach (var column in grid.ColumnDefinitions ?? new List<Data.ColumnDefinition>())
                    {
                        var columnController = new ColumnDefinitionController(PageController);
                        Register(columnController, column);
                        SetDefaults(columnController, column);
                        gridController.Control.ColumnDefinitions.Add(columnController.ColumnDefinition);
                    }
                    AddChildren(gridController, grid);
                    break;
                case Panel panel:
                    AddChildren((LayoutController)controller, panel);
                    break;
                case Data.ScrollViewer scrollViewer:
                    if (scrollViewer.Content != null)
                        ((ScrollViewerController)controller).Control.Content = Create(scrollViewer.Content).GetView();
                    break;
                case Data.MediaBrowser mediaBrowser:
                    // ItemsSource names the media server: bound to the variable holding it, or as text.
                    var browserController = (MediaBrowserController)controller;
                    browserController.ServerVariable = (CreateBinding(mediaBrowser.ItemsSource) as Interactivity.VariableBinding)?.Variable;
                    browserController.DefaultServer = browserController.ServerVariable == null ? mediaBrowser.ItemsSource : null;
                    // Renderer names the renderer an item is played on, in the same two forms.
                    browserController.RendererVariable = (CreateBinding(mediaBrowser.Renderer) as Interactivity.VariableBinding)?.Variable;
                    browserController.DefaultRenderer = browserController.RendererVariable == null ? mediaBrowser.Renderer : null;
                    break;
                case Data.MediaElement mediaElement:
                    SetMediaSource((MediaElementController)controller, mediaElement.Source, mediaElement.Stretch);
                    ((MediaElementController)controller).IsLooping = mediaElement.IsLooping?.ToLower() == "true";
                    break;
                case Data.WebImage webImage:
                    SetMediaSource((MediaElementController)controller, webImage.Source, webImage.Stretch);
                    break;
            }

            return controller;
        }

        /// <summary>
        /// A bound source follows its variable; other text is the source itself.
        /// </summary>
        private void SetMediaSource(MediaElementController controller, string source, Data.Stretch stretch)
        {
            controller.SourceVariable = (CreateBinding(source) as Interactivity.VariableBinding)?.Variable;
            controller.DefaultSource = controller.SourceVariable == null ? source : null;
            controller.Aspect = stretch == Data.Stretch.Fill ? Aspect.Fill : stretch == Data.Stretch.UniformToFill ? Aspect.AspectFill : Aspect.AspectFit;
        }

        private void AddChildren(LayoutController layout, Panel panel)
        {
            foreach (var item in panel.Items ?? new List<BaseControl1>())
            {
                layout.AddChild(Create(item), item);
            }
        }

        /// <summary>
        /// The controller for each element type of the page markup.
        /// </summary>
        private static ViewController CreateController(BaseControl1 data)
        {
            switch (data)
            {
                case Data.Label _:
                    return new LabelController();
                case Data.Button _:
                    return new ButtonController();
                case Data.StackPanel _:
                    return new StackPanelController();
                case Data.Grid _:
                    return new GridController();
                case Data.Canvas _:
                    return new CanvasController();
                case Data.WrapPanel _:
                    return new WrapPanelController();
                case Data.ScrollViewer _:
                    return new ScrollViewerController();
                case Data.Rectangle _:
                    return new RectangleController();
                case Data.RadioButton _:
                    return new RadioButtonController();
                case Data.PageBrowser _:
                    return new PageBrowserController();
                case Data.WebBrowser webBrowser:
                    return new WebBrowserController { AutoRefresh = webBrowser.AutoRefresh?.ToLower() == "true", AutoRefreshInterval = int.TryParse(webBrowser.AutoRefreshInterval, out int browserInterval) ? browserInterval : -1 };
                case Data.ColorPicker _:
                    return new ColorPickerController();
                case Data.ColorWheel _:
                    return new ColorPickerController(new Xamarin.Forms.Extended.ColorWheel());
                case Data.ColorTemperaturePicker _:
                    return new ColorTemperaturePickerController();
                case Data.ImageButton _:
                    return new ImageButtonController();
                case Data.ToggleSwitch _:
                    return new ToggleSwitchController();
                case Data.Ellipse _:
                    return new EllipseController();
                case Data.TextBox _:
                    return new TextBoxController();
                case Data.Slider _:
                    return new SliderController();
                case Data.IconElement _:
                    return new IconElementController();
                case Data.ImageElement _:
                    return new ImageController();
                case Data.MediaBrowser mediaBrowser:
                    return new MediaBrowserController(mediaBrowser.Name);
                case Data.MediaElement _:
                    return new MediaElementController();
                case Data.WebImage webImage:
                    return new WebImageController { AutoRefresh = webImage.AutoRefresh?.ToLower() == "true", AutoRefreshInterval = int.TryParse(webImage.AutoRefreshInterval, out int interval) ? interval : -1 };
                case Data.ComboBox comboBox:
                    return new ComboBoxController(comboBox);
                case Data.GridView gridView:
                    return new GridViewController(gridView);
                case Data.DigitalClock clock:
                    return new DigitalClockController(clock.Format, clock.RefreshInterval);
                case Data.DeviceBrowser deviceBrowser:
                    return new DeviceBrowserController(XamlConverters.ConvertStringToDouble(deviceBrowser.TileWidth), XamlConverters.ConvertStringToDouble(deviceBrowser.TileHeight), XamlConverters.ConvertStringToDouble(deviceBrowser.HorizontalSpacing), XamlConverters.ConvertStringToDouble(deviceBrowser.VerticalSpacing));
                default:
                    throw new NotSupportedException("'" + data.GetType().Name + "' is not supported");
            }
        }

        private void Register(ElementController controller, ElementBase data)
        {
            controller.SetPageController(PageController);
            PageController.AllChildren.Add(controller);

            if (!string.IsNullOrEmpty(data.Name))
                PageController.Children[data.Name] = controller;

            AddTriggers(controller, data.Triggers);
        }

        /// <summary>
        /// Sets each attribute of the data as the default of the property of the same name.
        /// </summary>
        protected void SetDefaults(ElementController controller, object data)
        {
            foreach (PropertyInfo property in data.GetType().GetProperties())
            {
                if (property.GetCustomAttribute<XmlAttributeAttribute>() == null || !controller.Properties.ContainsKey(property.Name))
                    continue;

                var multiBinding = data.GetType().GetProperty("MultiBinding" + property.Name)?.GetValue(data) as MultiBindingProperty;
                var value = property.GetValue(data) as string;

                if (value != null || multiBinding != null)
                    controller.SetPropertyDefault(property.Name, CreatePropertyValue(value, multiBinding));
            }
        }

        protected void SetPageDefaults(PageController controller, PageControlBase data, Data.Tab tab = null)
        {
            SetDefaults(controller, data);
            AddTriggers(controller, data.Triggers);

            Page page = controller.Page;
            SetNullable(page, PageAttachedProperties.IsAppBarVisibleProperty, data.IsAppBarVisible.ToBoolean());
            SetNullable(page, PageAttachedProperties.IsStatusBarVisibleProperty, data.IsStatusBarVisible.ToBoolean());
            SetNullable(page, PageAttachedProperties.IsNavigationBarVisibleProperty, data.IsNavigationBarVisible.ToBoolean());
            SetNullable(page, PageAttachedProperties.IsSafeAreaEnabledProperty, data.IsSafeAreaEnabled.ToBoolean());

            // The app-bar buttons are the page's tool bar items, the secondary ones in its overflow menu.
            AddToolbarItems(page, data.PrimaryCommands, ToolbarItemOrder.Primary);
            AddToolbarItems(page, data.SecondaryCommands, ToolbarItemOrder.Secondary);

            // A page shown in a tab takes the tab's title and icon.
            if (tab != null)
            {
                if (tab.Title != null)
                    controller.SetPropertyDefault(nameof(Page.Title), CreatePropertyValue(tab.Title));
                if (!string.IsNullOrEmpty(tab.Icon))
                    page.IconImageSource = ImageSourceCreator.CreateProjectIcon(tab.Icon);
                AddTriggers(controller, tab.Triggers);
            }
        }

        private void AddToolbarItems(Page page, IEnumerable<Data.AppBarButton> buttons, ToolbarItemOrder order)
        {
            foreach (var button in buttons ?? Enumerable.Empty<Data.AppBarButton>())
            {
                var controller = new AppBarButtonController();
                Register(controller, button);
                SetDefaults(controller, button);
                controller.ToolbarItem.Order = order;
                page.ToolbarItems.Add(controller.ToolbarItem);
            }
        }

        private static void SetNullable(Page page, BindableProperty property, bool? value)
        {
            if (value != null)
                page.SetValue(property, value);
        }

        protected void SetContentControlDefaults(PageViewerController controller, IContentControl data)
        {
            SetDefaults(controller, data);

            if (data is ElementBase element)
                AddTriggers(controller, element.Triggers);
        }

        /// <summary>
        /// Converts the trigger data of an element into runtime triggers.
        /// </summary>
        private void AddTriggers(ElementController controller, IEnumerable<Data.TriggerBase> triggers)
        {
            if (triggers == null)
                return;

            foreach (var trigger in triggers)
            {
                Interactivity.TriggerBase newTrigger = null;

                switch (trigger)
                {
                    case Data.EventTrigger eventTrigger:
                        newTrigger = new Interactivity.EventTrigger(
                            eventTrigger.Event,
                            CreateActions(eventTrigger.Actions ?? new List<Data.ActionBase>()),
                            eventTrigger.Conditions != null ? CreateConditions(eventTrigger.Conditions) : null);
                        break;
                    case Data.DataTrigger dataTrigger:
                        newTrigger = new Interactivity.DataTrigger(CreateBinding(dataTrigger.Binding), ConvertXamlTextToText(dataTrigger.Value), dataTrigger.IsRegularExpression?.ToLower() == "true");
                        break;
                    case Data.MultiDataTrigger multiDataTrigger:
                        newTrigger = new Interactivity.MultiDataTrigger(CreateConditions(multiDataTrigger.Conditions ?? new List<Data.Condition>()));
                        break;
                    case Data.Trigger propertyTrigger:
                        newTrigger = new Interactivity.Trigger(propertyTrigger.Property, CreatePropertyValue(propertyTrigger.Value));
                        break;
                }

                if (newTrigger == null)
                    continue;

                newTrigger.Setters = new List<Interactivity.Setter>();

                if (trigger is SettersTrigger settersTrigger && settersTrigger.Setters != null)
                {
                    foreach (var setter in settersTrigger.Setters)
                        newTrigger.Setters.Add(new Interactivity.Setter(setter.Property, CreatePropertyValue(setter.Value, setter.MultiBindingValue)));
                }

                controller.Triggers.AddTrigger(newTrigger);
            }
        }

        /// <summary>
        /// Converts the action data of a page's event trigger; unknown actions and data actions
        /// without a binding are dropped.
        /// </summary>
        private IReadOnlyList<Interactivity.ActionBase> CreateActions(IEnumerable<Data.ActionBase> data)
        {
            var result = new List<Interactivity.ActionBase>();

            foreach (var action in data)
            {
                Interactivity.ActionBase newItem = null;

                switch (action)
                {
                    case Data.MethodAction methodAction:
                        newItem = new Interactivity.MethodAction(methodAction.TargetName, methodAction.Method, CreatePropertyValue(methodAction.Parameters, methodAction.MultiBindingValue));
                        break;
                    case Data.DataAction dataAction:
                        var binding = CreateBinding(dataAction.Binding);
                        if (binding != null)
                            newItem = new Interactivity.DataAction(binding, CreatePropertyValue(dataAction.Value, dataAction.MultiBindingValue), dataAction.Operator);
                        break;
                    case Data.PropertyAction propertyAction:
                        newItem = new Interactivity.PropertyAction(propertyAction.TargetName, propertyAction.Property, CreatePropertyValue(propertyAction.Value, propertyAction.MultiBindingValue));
                        break;
                    case Data.DelayAction delayAction:
                        newItem = new Interactivity.DelayAction(delayAction.Interval);
                        break;
                    case Data.ScriptAction scriptAction:
                        newItem = new Interactivity.ScriptAction(scriptAction.Script);
                        break;
                }

                if (newItem != null)
                {
                    if (action.Conditions != null)
                        newItem.Conditions = CreateConditions(action.Conditions);
                    result.Add(newItem);
                }
            }

            return result;
        }

        private List<Interactivity.Condition> CreateConditions(IEnumerable<Data.Condition> data)
        {
            var result = new List<Interactivity.Condition>();

            foreach (var condition in data)
            {
                var binding = CreateBinding(condition.Binding);
                if (binding != null)
                    result.Add(new Interactivity.Condition(binding, ConvertXamlTextToText(condition.Value), condition.IsRegularExpression?.ToLower() == "true"));
            }

            return result;
        }

        /// <summary>
        /// Applies the defaults of all registered elements, the page's own last.
        /// </summary>
        protected void Initialize()
        {
            foreach (var child in PageController.AllChildren.ToArray())
                child.Initialize();

            PageController.Initialize();
        }
    }
}
