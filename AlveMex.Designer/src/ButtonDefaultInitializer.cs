/*
 * When a designer Button or ImageButton is created, it gets one default event trigger holding one
 * data action.
 */
using System;
using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.Extensions;

[ExtensionFor(typeof(AlveMex.Controls.Button))]
[ExtensionFor(typeof(AlveMex.Controls.ImageButton))]
public sealed class ButtonDefaultInitializer : DefaultInitializer
{
    public ButtonDefaultInitializer()
    {

    }

    public override void InitializeDefaults(DesignItem item)
    {
        var eventsProp = item.Properties[StringTable.Get(1892169239)];
        // Both objects are registered with the designer host so they become design items whose
        // properties can be set and added to collections.
        var trigger = DesignerHost.RegisterComponent(Activator.CreateInstance(typeof(AlveMex.Controls.EventTrigger)));

        var actionsProp = trigger.Properties[StringTable.Get(1892168042)];
        var action = DesignerHost.RegisterComponent(Activator.CreateInstance(typeof(AlveMex.Controls.DataAction)));

        // Before joining the item's events collection, the trigger gets a fixed string from the
        // string table in one of its properties.
        trigger.Properties[StringTable.Get(1892172397)].SetValue(StringTable.Get(1892169073));

        actionsProp.CollectionElements.Add(action);
        eventsProp.CollectionElements.Add(trigger);
    }
}
