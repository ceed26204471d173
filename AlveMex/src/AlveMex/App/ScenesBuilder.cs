/*
 * Turns scene data into a runtime scene controller that carries the scene's name, actions,
 * triggers and trigger operator as Interactivity objects. Each action is converted by its concrete
 * type, and its text values are read as a binding, a static resource or literal text. Triggers and
 * conditions are kept only when their binding text is a "{Binding ...}" expression. Entries that
 * don't convert are dropped rather than reported, and the data's order is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveMex.Data;
using AlveMex.Data.X;
using ActionBase = AlveMex.Data.X.ActionBase;
using Condition = AlveMex.Data.X.Condition;
using DataAction = AlveMex.Data.X.DataAction;
using DelayAction = AlveMex.Data.X.DelayAction;
using MethodAction = AlveMex.Data.X.MethodAction;
using PropertyAction = AlveMex.Data.X.PropertyAction;
using ScriptAction = AlveMex.Data.X.ScriptAction;
using Trigger = AlveMex.Data.X.Trigger;

namespace AlveMex.App
{
    class ScenesBuilder
    {
        public Interactivity.SceneController CreateSceneController(Data.Scene triggerData)
        {
            var actions = CreateEventTriggerActions(triggerData.Actions);
            var triggers = CreateTriggers(triggerData.Triggers);
            var triggerOperator = triggerData.TriggersOperator;
            return new Interactivity.SceneController(triggerData.Name, actions, triggers, triggerOperator);
        }

        private IReadOnlyList<Interactivity.ActionBase> CreateEventTriggerActions(IEnumerable<ActionBase> data)
        {
            var result = new List<Interactivity.ActionBase>();
            // Actions keep the order of the data. An action of a type not handled here, or a data
            // action whose binding text isn't a binding, is left out without an error.
            foreach (var action in data)
            {
                Interactivity.ActionBase newItem = null;

                if (action is MethodAction methodAction)
                {
                    // The method's parameter text becomes a single property value, read the same
                    // way as any other value.
                    newItem = new Interactivity.MethodAction(methodAction.TargetName, methodAction.Method, CreatePropertyValue(methodAction.Parameters));
                }
                else if (action is DataAction dataAction)
                {
                    var binding = CreateBinding(dataAction.Binding);
                    if (binding != null)
                    {
                        newItem = new Interactivity.DataAction(binding, CreatePropertyValue(dataAction.Value), dataAction.Operator);
                    }
                }
                else if (action is DelayAction delayAction)
                {
                    newItem = new Interactivity.DelayAction(delayAction.Interval);
                }
                else if (action is PropertyAction propertyAction)
                {
                    newItem = new Interactivity.PropertyAction(propertyAction.TargetName, propertyAction.Property, CreatePropertyValue(propertyAction.Value));
                }
                else if (action is ScriptAction scriptAction)
                {
                    newItem = new Interactivity.ScriptAction(scriptAction.Script);
                }

                if (newItem != null)
                {
                    // Conditions are attached only when the data has a list. An empty list still
                    // yields an empty condition list.
                    if (action.Conditions != null)
                    {
                        var conditions = CreateConditions(action.Conditions);
                        newItem.Conditions = conditions;
                    }
                    result.Add(newItem);
                }
            }
            return result;
        }


        /// <summary>
        /// A multi-binding takes precedence over the plain value. With at least one binding, each
        /// path becomes a variable binding and they are combined by the string format; with no
        /// bindings, the format text alone becomes the value. Otherwise the text is read as a
        /// binding, a static resource or a literal. Null text with no multi-binding gives null.
        /// </summary>
        protected Interactivity.PropertyValue CreatePropertyValue(string value, MultiBindingProperty multiBindingProperty = null)
        {
            if (multiBindingProperty != null)
            {
                var multiBinding = multiBindingProperty.Value;
                if (multiBinding != null && multiBinding.Bindings != null && multiBinding.Bindings.Count > 0)
                {
                    var bindings = new List<Interactivity.VariableBinding>();
                    foreach (var b in multiBinding.Bindings)
                    {
                        bindings.Add(new Interactivity.VariableBinding(b.Path));
                    }
                    return new Interactivity.PropertyValue(new Interactivity.MultiBinding(bindings, ConvertXamlTextToText(multiBinding.StringFormat)));
                }
                else
                {
                    return new Interactivity.PropertyValue(ConvertXamlTextToText(multiBinding?.StringFormat));
                }
            }
            else if (value != null)
            {
                string lowercaseValue = value;
                // The prefix checks are case-sensitive, so "{binding Temp}" is kept as literal
                // text. "{Binding " is 9 characters and the closing brace is one more, so
                // "{Binding Temp}" gives the path "Temp".
                if (lowercaseValue.StartsWith("{Binding ") && lowercaseValue.EndsWith("}"))
                {
                    var path = lowercaseValue.Substring(9, lowercaseValue.Length - 10);
                    return new Interactivity.PropertyValue(CreateBindingFromPath(path));
                }
                else if (lowercaseValue.StartsWith("{StaticResource ") && lowercaseValue.EndsWith("}"))
                {
                    // "{StaticResource " is 16 characters. A missing or unhandled resource type
                    // yields null; a brush resource gives its colour.
                    string resourceKey = lowercaseValue.Substring(16, lowercaseValue.Length - 17);
                    // The lookup takes the first resource whose key matches exactly.
                    var resource = ResourceDictionary.Current.Resources.Where(x => x.Key == resourceKey).FirstOrDefault();
                    if (resource is Data.SolidColorBrush brush)
                    {
                        return new Interactivity.PropertyValue(ConvertBrushResource(brush));
                    }
                    else if (resource is Data.String)
                    {
                        return new Interactivity.PropertyValue(ConvertStringResource((Data.String)resource));
                    }
                    return null;
                }
                else
                {
                    // Literal text keeps its value, apart from a leading "{}" escape.
                    return new Interactivity.PropertyValue(ConvertXamlTextToText(value));
                }
            }
            return null;
        }

        /// <summary>
        /// The brush colour ("{ThemeResource AccentColor}", Background, Foreground or a hex colour)
        /// at the brush opacity, as hex text for the colour properties.
        /// </summary>
        private string ConvertBrushResource(Data.SolidColorBrush brush)
        {
            Xamarin.Forms.Color color;
            switch (brush.Color)
            {
                case "{ThemeResource AccentColor}": color = Xamarin.Forms.Extended.Theme.AccentColor; break;
                case "{ThemeResource BackgroundColor}": color = Xamarin.Forms.Extended.Theme.BackgroundColor; break;
                case "{ThemeResource ForegroundColor}": color = Xamarin.Forms.Extended.Theme.ForegroundColor; break;
                default: color = Xamarin.Forms.Color.FromHex(brush.Color); break;
            }
            // The opacity is folded into the colour's alpha before it is written as hex text.
            return Extensions.ColorExtensions.ToHexString(color.MultiplyAlpha(brush.Opacity));
        }

        private string ConvertStringResource(Data.String stringResource)
        {
            return stringResource?.Value;
        }

        /// <summary>
        /// Strips the XAML "{}" escape that lets text begin with a brace: "{}{0} °C" becomes "{0}
        /// °C" and "{}" alone becomes empty. Null and other text pass through unchanged.
        /// </summary>
        protected string ConvertXamlTextToText(string originalText)
        {
            if (originalText != null && originalText.StartsWith("{}"))
            {
                if (originalText.Length <= 2)
                    return string.Empty;
                else
                    return originalText.Substring(2);
            }
            else
                return originalText;
        }

        /// <summary>
        /// Returns null for null text or for text not of the form "{Binding ...}". Callers use that
        /// null to skip the entry.
        /// </summary>
        protected Interactivity.IBinding CreateBinding(string value)
        {
            string lowercaseValue = value;
            if (lowercaseValue != null && lowercaseValue.StartsWith("{Binding ") && lowercaseValue.EndsWith("}"))
            {
                var path = lowercaseValue.Substring(9, lowercaseValue.Length - 10);
                return CreateBindingFromPath(path);
            }
            return null;
        }

        /// <summary>
        /// "ElementName=slider, Path=Value" binds to a property of a named element of the page;
        /// any other path names a variable.
        /// </summary>
        private static Interactivity.IBinding CreateBindingFromPath(string path)
        {
            // The element name is the text after "ElementName=" in the first comma-separated part,
            // trimmed. The second part, trimmed and with any "Path=" prefix removed, is the
            // property. Without a comma the property is null, and parts after the second are
            // ignored.
            if (path.StartsWith("ElementName="))
            {
                string[] parts = path.Split(',');
                string elementName = parts[0].Substring("ElementName=".Length).Trim();
                string property = parts.Length > 1 ? parts[1].Trim() : null;

                if (property != null && property.StartsWith("Path="))
                    property = property.Substring("Path=".Length);

                return new Interactivity.PropertyBinding(elementName, property);
            }

            return new Interactivity.VariableBinding(path);
        }

        private List<Interactivity.Condition>? CreateConditions(IEnumerable<Condition> data)
        {
            var result = new List<Interactivity.Condition>();
            foreach (var condition in data)
            {
                var binding = CreateBinding(condition.Binding);
                if (binding != null)
                {
                    // The regular-expression flag is true only when its text is "true" in any
                    // letter case; null counts as false. Conditions without a valid binding are
                    // skipped.
                    result.Add(new Interactivity.Condition(binding, ConvertXamlTextToText(condition.Value), condition.IsRegularExpression?.ToLower() == "true"));
                }
            }
            return result;
        }
        /// <summary>
        /// Built the same way as conditions, but into SceneTrigger objects. Entries without a valid
        /// binding are skipped, and values lose a leading "{}" escape.
        /// </summary>
        private List<SceneTrigger>? CreateTriggers(IEnumerable<Trigger> data)
        {
            var result = new List<SceneTrigger>();
            foreach (var trigger in data)
            {
                var binding = CreateBinding(trigger.Binding);
                if (binding != null)
                {
                    result.Add(new SceneTrigger(binding, ConvertXamlTextToText(trigger.Value), trigger.IsRegularExpression?.ToLower() == "true"));
                }
            }
            return result;
        }
    }
}
