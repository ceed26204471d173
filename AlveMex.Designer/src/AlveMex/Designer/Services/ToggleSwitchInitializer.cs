/*
 * Seeds a new ToggleSwitch with four entries in its Triggers collection, in this order:
 * EventTriggers on Checked and on Unchecked, each holding a new DataAction, then two DataTriggers
 * whose single Setter sets IsChecked to True and to False. Each child is added to its parent's
 * collection before the parent joins Triggers.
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

[ExtensionFor(typeof(ToggleSwitch))]
public class ToggleSwitchInitializer : DefaultInitializer
{
    public override void InitializeDefaults (DesignItem item)
    {
        // nameof(Button.Triggers) is just the string "Triggers", and the property is looked up by
        // that name on the ToggleSwitch item.
        var props = item.Properties[nameof(Button.Triggers)];
        var designItem = XamlDesignService.RegisterComponentForDesigner (Activator.CreateInstance (typeof(EventTrigger)));
        var props2 = designItem.Properties[nameof(EventTrigger.Actions)];
        var designItem2 = XamlDesignService.RegisterComponentForDesigner (Activator.CreateInstance (typeof(DataAction)));
        designItem.Properties[nameof(EventTrigger.Event)].SetValue ("Checked");
        props2.CollectionElements.Add (designItem2);
        props.CollectionElements.Add (designItem);

        // This has the same shape as the first trigger, but for the Unchecked event.
        var designItem4 = XamlDesignService.RegisterComponentForDesigner (Activator.CreateInstance (typeof(EventTrigger)));
        var props4 = designItem4.Properties[nameof (EventTrigger.Actions)];
        var designItem5 = XamlDesignService.RegisterComponentForDesigner(Activator.CreateInstance(typeof(DataAction)));
        designItem4.Properties[nameof(EventTrigger.Event)].SetValue("Unchecked");
        props4.CollectionElements.Add(designItem5);
        props.CollectionElements.Add(designItem4);

        var designItem6 = XamlDesignService.RegisterComponentForDesigner(Activator.CreateInstance(typeof(DataTrigger)));
        var props6 = designItem6.Properties[nameof(DataTrigger.Setters)];
        var designItem7 = XamlDesignService.RegisterComponentForDesigner(Activator.CreateInstance(typeof(Setter)));
        // Setter members are set by name with string values, so Value holds text rather than a
        // bool.
        designItem7.Properties["Property"].SetValue("IsChecked");
        designItem7.Properties["Value"].SetValue("True");
        props6.CollectionElements.Add(designItem7);
        props.CollectionElements.Add(designItem6);

        var designItem8 = XamlDesignService.RegisterComponentForDesigner(Activator.CreateInstance(typeof(DataTrigger)));
        var props8 = designItem8.Properties[nameof(DataTrigger.Setters)];
        var designItem9 = XamlDesignService.RegisterComponentForDesigner(Activator.CreateInstance(typeof(Setter)));
        designItem9.Properties["Property"].SetValue("IsChecked");
        designItem9.Properties["Value"].SetValue("False");
        props8.CollectionElements.Add(designItem9);
        props.CollectionElements.Add(designItem8);
    }
}
