/*
 * Rewrites every page file in a project's Pages folder in place to a newer trigger layout. Each
 * file is deserialized, tile pages get a default name and an explicit Clicked trigger, and Convert
 * then walks the element tree, splitting event-trigger actions that carry their own conditions
 * into separate triggers. The page is saved back over the same file.
 */
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace AlveMex.App
{
    static class UpgradeEventTriggers
    {
        public static void Upgrade(string projectDir)
        {
            foreach (var pageFile in Directory.GetFiles(Path.Combine(projectDir, "Pages")))
            {
                var loaded = PageCreator.DeserializePage(File.ReadAllText(pageFile));
                if (loaded is AlveMexTilePage tile)
                {
                    if (string.IsNullOrEmpty(tile.Name))
                        tile.Name = "Tile";
                    // A tile with OpenDetailsOnClick False gets a Clicked trigger that calls
                    // OpenDetails on "Tile", and the flag is set True so a second run does not add
                    // the trigger again.
                    if (tile.OpenDetailsOnClick == BooleanEnum.False)
                    {
                        if (tile.Triggers == null)
                        {
                            tile.Triggers = new List<TriggerBase>();
                        }
                        EventTrigger openOnClick = new EventTrigger();
                        openOnClick.Event = "Clicked";
                        openOnClick.Actions = new List<ActionBase>();
                        openOnClick.Actions.Add(new MethodAction() { TargetName = "Tile", Method = "OpenDetails" });
                        tile.Triggers.Add(openOnClick);
                        tile.OpenDetailsOnClick = BooleanEnum.True;
                    }
                }
                Convert(loaded as ElementBase);
                PageCreator.SavePage(new XmlSerializer(loaded.GetType()), pageFile, loaded);
            }
        }

        static void Convert(ElementBase element)
        {
            if (element == null)
                return;
            if (element.Triggers != null)
            {
                // Looping over a snapshot lets triggers be removed and appended inside the loop;
                // appended triggers are not revisited in this pass.
                foreach (var triggerBase in element.Triggers.ToArray())
                {
                    if (triggerBase is EventTrigger trigger)
                    {
                        if(string.IsNullOrEmpty(trigger.Event))
                        {
                            element.Triggers.Remove(trigger);
                            continue;
                        }
                        // Triggers holding any delay or method action are left unchanged.
                        bool anyDelay = trigger.Actions.OfType<DelayAction>().Any();
                        bool anyMethod = trigger.Actions.OfType<MethodAction>().Any();
                        if (anyDelay || anyMethod)
                            continue;
                        foreach (var action in trigger.Actions.ToArray())
                        {
                            // For example, a Clicked trigger with action A (conditioned) and
                            // action B (unconditioned) becomes a Clicked trigger with B, plus a
                            // new Clicked trigger holding A under A's conditions, which are
                            // cleared from A itself.
                            if (action.Conditions != null && action.Conditions.Count > 0)
                            {
                                var newTrigger = new EventTrigger();
                                newTrigger.Event = trigger.Event;
                                newTrigger.Conditions = action.Conditions;
                                action.Conditions = null;
                                newTrigger.Actions = new List<ActionBase>();
                                newTrigger.Actions.Add(action);
                                trigger.Actions.Remove(action);
                                element.Triggers.Add(newTrigger);
                            }
                        }
                        // A trigger whose actions all moved out is dropped, as is one whose action
                        // list started empty.
                        if (trigger.Actions.Count == 0)
                        {
                            element.Triggers.Remove(trigger);
                        }
                    }
                }
            }
            // Recursion reaches panel items and the single content of controls and content pages;
            // other element kinds end the walk.
            if (element is Panel panel)
            {
                foreach (var item in panel.Items)
                {
                    Convert(item);
                }
            }
            else if (element is ContentControlBase control)
            {
                Convert(control.Content);
            }
            else if (element is AlveMexContentPage page)
            {
                Convert(page.Content);
            }
        }
    }
}
