using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AlveMex.Data;

namespace AlveMex.AutoGen
{
    /// <summary>
    /// Fluent helpers that build page data (bindings, triggers, visibility, sizes) on the data
    /// controls, in the form the page files hold: "{Binding path}" strings and trigger lists.
    /// </summary>
    static class DataExtensions
    {
        public static string CreateBinding(this string path)
        {
            return "{Binding " + path + "}";
        }

        public static string CreateBinding(string elementName, string path)
        {
            return "{Binding ElementName=" + elementName + ", Path=" + path + "}";
        }

        public static MultiBindingProperty CreateMultibinding(string stringFormat, params string[] paths)
        {
            return new MultiBindingProperty()
            {
                Value = new MultiBinding()
                {
                    StringFormat = stringFormat,
                    Bindings = paths.Select(x => new Binding() { Path = x }).ToList()
                }
            };
        }

        /// <summary>
        /// The element starts hidden and a trigger shows it while the bound value matches.
        /// </summary>
        public static void SetVisibility(this VisualElementBase element, string path, string visibleValue, bool isRegularExpression)
        {
            element.IsVisible = "False";
            element.AddDataTrigger(path, visibleValue, isRegularExpression, new Setter() { Property = "IsVisible", Value = "True" });
        }

        /// <summary>
        /// The element starts hidden and is shown only while all conditions match.
        /// </summary>
        public static void SetVisibility(this VisualElementBase element, List<VisibilityCondition> conditions)
        {
            element.IsVisible = "False";
            element.AddDataTrigger(conditions, new Setter() { Property = "IsVisible", Value = "True" });
        }

        public static DataTrigger AddDataTrigger(this ElementBase element, string path, string value, bool isRegularExpression, params Setter[] setters)
        {
            var trigger = new DataTrigger()
            {
                Binding = CreateBinding(path),
                Value = value,
                IsRegularExpression = isRegularExpression ? "True" : null,
                Setters = new List<Setter>(setters)
            };
            GetTriggers(element).Add(trigger);
            return trigger;
        }

        public static MultiDataTrigger AddDataTrigger(this ElementBase element, List<VisibilityCondition> conditions, params Setter[] setters)
        {
            var trigger = new MultiDataTrigger()
            {
                Conditions = conditions.Select(x => new Condition()
                {
                    Binding = CreateBinding(x.Variable),
                    Value = x.VisibleValue,
                    IsRegularExpression = x.IsRegularExpression ? "True" : "False"
                }).ToList(),
                Setters = new List<Setter>(setters)
            };
            GetTriggers(element).Add(trigger);
            return trigger;
        }

        /// <summary>
        /// Adds a copy of the trigger with its own setters, so one state can drive several
        /// elements.
        /// </summary>
        public static DataTrigger AddDataTrigger(this ElementBase element, DataTrigger trigger, params Setter[] setters)
        {
            var copy = new DataTrigger()
            {
                Binding = trigger.Binding,
                Value = trigger.Value,
                IsRegularExpression = trigger.IsRegularExpression,
                Setters = new List<Setter>(setters)
            };
            GetTriggers(element).Add(copy);
            return copy;
        }

        public static void AddTriggers(this ElementBase element, IEnumerable<SettersTrigger> triggers)
        {
            GetTriggers(element).AddRange(triggers);
        }

        public static EventTrigger AddEventTrigger(this ElementBase element, string eventName, ActionBase action)
        {
            return GetTriggers(element).AddEventTrigger(eventName, action);
        }

        public static EventTrigger AddEventTrigger(this List<TriggerBase> triggers, string eventName, ActionBase action)
        {
            var trigger = triggers.OnEvent(eventName);
            trigger.Actions.Add(action);
            return trigger;
        }

        public static EventTrigger AddEventTrigger(this ElementBase element, string eventName, string path, string value, string @operator = null)
        {
            return element.AddEventTrigger(eventName, new DataAction() { Binding = CreateBinding(path), Value = value, Operator = @operator });
        }

        public static EventTrigger OnEvent(this ElementBase element, string eventName)
        {
            return GetTriggers(element).OnEvent(eventName);
        }

        public static EventTrigger OnEvent(this List<TriggerBase> triggers, string eventName)
        {
            var trigger = new EventTrigger() { Event = eventName, Actions = new List<ActionBase>() };
            triggers.Add(trigger);
            return trigger;
        }

        /// <summary>
        /// Applies the setter while the named element's property has the value.
        /// </summary>
        public static DataTrigger OnEvent(this ElementBase element, string elementName, string property, string value, Setter setter)
        {
            var trigger = new DataTrigger()
            {
                Binding = CreateBinding(elementName, property),
                Value = value,
                Setters = new List<Setter>() { setter }
            };
            GetTriggers(element).Add(trigger);
            return trigger;
        }

        /// <summary>
        /// Makes the button a toggle: checked while the bound value is onValue; checking writes
        /// onValue and unchecking writes offValue.
        /// </summary>
        public static void SetAsToggleButton(this Button button, string path, string onValue, string offValue, bool isRegularExpression)
        {
            button.ButtonType = "Toggle";
            SetToggleTriggers(button, path, onValue, offValue, isRegularExpression);
        }

        public static ToggleSwitch CreateToggleSwitch(string path, string onValue, string offValue, bool isRegularExpression)
        {
            var toggleSwitch = new ToggleSwitch();
            SetToggleTriggers(toggleSwitch, path, onValue, offValue, isRegularExpression);
            return toggleSwitch;
        }

        private static void SetToggleTriggers(ElementBase element, string path, string onValue, string offValue, bool isRegularExpression)
        {
            element.AddDataTrigger(path, onValue, isRegularExpression, new Setter() { Property = "IsChecked", Value = "True" });
            element.AddEventTrigger("Checked", path, onValue);
            element.AddEventTrigger("Unchecked", path, offValue);
        }

        public static void SetWidth(this VisualElementBase element, double width)
        {
            element.Width = width.ToString(CultureInfo.InvariantCulture);
        }

        public static void SetHeight(this VisualElementBase element, double height)
        {
            element.Height = height.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Places the child in the grid cell and adds it to the grid's items.
        /// </summary>
        public static void Add(this Grid grid, BaseControl1 child, int row, int column, int rowSpan = 1, int columnSpan = 1)
        {
            child.Row = row;
            child.Column = column;
            child.RowSpan = rowSpan;
            child.ColumnSpan = columnSpan;
            if (grid.Items == null)
                grid.Items = new List<BaseControl1>();
            grid.Items.Add(child);
        }

        private static List<TriggerBase> GetTriggers(ElementBase element)
        {
            if (element.Triggers == null)
                element.Triggers = new List<TriggerBase>();
            return element.Triggers;
        }
    }
}
