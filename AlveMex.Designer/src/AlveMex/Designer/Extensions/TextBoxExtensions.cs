/*
 * Makes the numeric keypad minus key type a minus sign into a text box.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace AlveMex.Designer.Extensions;

public static class TextBoxExtensions
{
    public static void HandleSubtractKey(this TextBox textBox, KeyEventArgs e)
    {
        if (e.Key == Key.Subtract)
        {
            // Handling the key stops its default processing. A TextInput event carrying "-" is
            // raised on the box instead, as if that character had been typed.
            e.Handled = true;

            textBox.RaiseEvent(new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, textBox, "-"))
            {
                RoutedEvent = TextCompositionManager.TextInputEvent
            });
        }
    }
}
