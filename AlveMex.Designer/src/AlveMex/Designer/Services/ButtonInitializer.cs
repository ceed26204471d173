/*
 * Gives each new Button or ImageButton a default EventTrigger on the Clicked event, holding one
 * new DataAction, in its Triggers collection. The action is added to the trigger before the
 * trigger is added to the control.
 */
using System;
using AlveMex.Controls;
using DataAction = AlveMex.Data.DataAction;
using EventTrigger = AlveMex.Data.EventTrigger;
using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.Extensions;

namespace AlveMex.Designer.Services;

[ExtensionFor(typeof(Button))]
[ExtensionFor(typeof(ImageButton))]
public class ButtonInitializer : DefaultInitializer
{
    public override void InitializeDefaults (DesignItem item)
    {
        var props = item.Properties[nameof(Button.Triggers)];
        var designItem = XamlDesignService.RegisterComponentForDesigner (Activator.CreateInstance (typeof(EventTrigger)));
        var props2 = designItem.Properties[nameof(EventTrigger.Actions)];
        var designItem2 = XamlDesignService.RegisterComponentForDesigner (Activator.CreateInstance (typeof(DataAction)));
        designItem.Properties[nameof(EventTrigger.Event)].SetValue ("Clicked");
        props2.CollectionElements.Add (designItem2);
        props.CollectionElements.Add (designItem);
    }
}
