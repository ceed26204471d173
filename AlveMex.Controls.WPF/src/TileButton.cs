/*
 * A Button subclass that gets its own default style, keyed by its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlveMex.Controls.WPF;

public class TileButton : Button
{
    static TileButton()
    {
        // Without this, the inherited Button style applies instead.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(TileButton), new FrameworkPropertyMetadata(typeof(TileButton)));
    }
}
