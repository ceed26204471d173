/*
 * A selector item for a media browser element that holds a media object and a font symbol, both
 * plain settable fields with no checks or change notification.
 */
using AlveMex.Data;
using AlveMex.Upnp;
using Xamarin.Forms.Extended;

internal sealed class MediaSelectorItem : SelectorItem
{

    private FontSymbol m_FontSymbol;
    private IMediaObject m_MediaObject;

    public MediaSelectorItem(AlveMex.App.Views.MediaBrowserElement p_MediaBrowserElement) : base(p_MediaBrowserElement)
    {
    }

    public FontSymbol DefaultIcon
    {
        get { return m_FontSymbol; }
        set { m_FontSymbol = value; }
    }

    public IMediaObject MediaObject
    {
        get { return m_MediaObject; }
        set { m_MediaObject = value; }
    }
}
