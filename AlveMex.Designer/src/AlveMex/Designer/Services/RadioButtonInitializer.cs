/*
 * Fills the Triggers collection of a radio button that the designer initializes with default
 * entries. Each trigger and its child are registered as design items. The child is added to the
 * trigger's own collection before the trigger is appended to the radio button.
 */
using System;
using AlveMex.Controls;
using DataAction = AlveMex.Data.DataAction;
using DataTrigger = AlveMex.Data.DataTrigger;
using EventTrigger = AlveMex.Data.EventTrigger;
using Setter = AlveMex.Data.Setter;
using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.Extensions;

namespace AlveMex.Designer.Services;

[ExtensionFor(typeof(RadioButton))]
public class RadioButtonInitializer : DefaultInitializer
{
    /// <summary>
    /// A radio button gets only a Checked event trigger and an IsChecked=True data trigger, with no
    /// Unchecked counterpart, unlike ToggleSwitch.
    /// </summary>
    public override void InitializeDefaults (DesignItem item)
    {
        // The collection is looked up by the name "Triggers", taken from Button, so this relies on
        // RadioButton having a property with that name.
        var props = item.Properties[nameof(Button.Triggers)];
        var designItem = XamlDesignService.RegisterComponentForDesigner (Activator.CreateInstance (typeof(EventTrigger)));
        var props2 = designItem.Properties[nameof(EventTrigger.Actions)];
        var designItem2 = XamlDesignService.RegisterComponentForDesigner (Activator.CreateInstance (typeof(DataAction)));
        designItem.Properties[nameof(EventTrigger.Event)].SetValue ("Checked");
        props2.CollectionElements.Add (designItem2);
        props.CollectionElements.Add (designItem);

        // Added after the event trigger, so it follows it in Triggers.
        var designItem4 = XamlDesignService.RegisterComponentForDesigner(Activator.CreateInstance(typeof(DataTrigger)));
        var props4 = designItem4.Properties[nameof (DataTrigger.Setters)];
        var designItem5 = XamlDesignService.RegisterComponentForDesigner(Activator.CreateInstance(typeof(Setter)));
        // Only the setter is filled in; the data trigger itself gets no binding or value here.
        designItem5.Properties["Property"].SetValue("IsChecked");
        designItem5.Properties["Value"].SetValue("True");
        props4.CollectionElements.Add(designItem5);
        props.CollectionElements.Add(designItem4);
    }
}
