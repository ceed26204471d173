/*
 * Declares shared internal enums for button behaviour, view layout and app identity, and two
 * interfaces: one exposes a Xamarin.Forms Page, the other a device context string with its load
 * state and change, load and unload events.
 */
using Xamarin.Forms;

namespace AlveMex.App
{
    enum ButtonType
    {
        Normal,
        Momentary,
        Pulse,
        Repeat,
        Toggle,
    }

    enum ViewMode
    {
        Auto,
        Grid,
        List
    }

    /// <summary>
    /// The zero value is AlveMex, which an unset field falls back to.
    /// </summary>
    enum AppName
    {
        AlveMex,
        DynamicRemote,
        LiveSmart,
        Habwise,
        PrilaVia,
        Ralvozo,
        QuaroRex,
    }

    interface IPageController
    {
        Page Page { get; }
    }

    interface IDeviceContextController
    {
        string DeviceContext { get; }
        bool IsLoaded { get; }

        event System.EventHandler DeviceContextChanged;
        event System.EventHandler Loaded;
        event System.EventHandler Unloaded;
    }
}
