/*
 * Wraps a content control in a padded view. The constructor fills the view's content with the
 * built child, applies the shared settings and then binds.
 */
using AlveMex.Data;
using Xamarin.Forms;

internal sealed class ContentControlHost : View<PaddingBehavior>
{
    public ContentControlHost(IContentControl control) : base(CreateControl(control), control.FontFamily)
    {
        GetControl().GetContentView().Content = Content(control.Content).Build();

        SetCommon(GetControl(), control);

        BindControl();
    }

    private static PaddingBehavior CreateControl(IContentControl control)
    {
        // Tile pages get a DetailsButton, and every other control gets a plain PaddingBehavior.
        if (control is AlveMexTilePage)
        {
            return new DetailsButton();
        }

        return new PaddingBehavior();
    }
}
