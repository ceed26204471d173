/*
 * iOSActionSheetToolbarItem holds a sequence of toolbar items and a cancel label;
 * ExtendedToolbarItem adds nothing to ToolbarItem.
 */
using System.Collections.Generic;

namespace Xamarin.Forms.Extended
{
    public class iOSActionSheetToolbarItem : ExtendedToolbarItem
    {
        public IEnumerable<ToolbarItem> Actions { get; }

        public string CancelText { get; set; } = "Cancel";

        public iOSActionSheetToolbarItem(IEnumerable<ToolbarItem> actions)
        {
            Actions = actions;
        }
    }

    public class ExtendedToolbarItem : ToolbarItem
    {

    }
}
