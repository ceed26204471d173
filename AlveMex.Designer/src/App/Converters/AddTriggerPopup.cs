using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace App.Converters
{
    /// <summary>
    /// The popup of TriggersCollectionEditor that offers the trigger types to add. It shares the
    /// trigger list's cell and opens at the mouse on a double-click there; picking a type (the
    /// editor sets IsOpen to false) or a click elsewhere closes it.
    /// </summary>
    public sealed class AddTriggerPopup : Popup
    {
        public AddTriggerPopup()
        {
            StaysOpen = false;
            Placement = PlacementMode.MousePoint;
            // The list marks its mouse-downs handled, so the handler asks for handled ones too.
            Loaded += (sender, e) => (Parent as UIElement)?.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnParentMouseDown), true);
        }

        private void OnParentMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                IsOpen = true;
        }
    }
}
