/// <summary>
/// Image visual whose image need and item count depend on a settable flag and an integer limit.
/// When the flag is set, an image is always needed and the limit is the resolved count. Otherwise
/// an image is needed only while the icon source is an ImageSource2 with no image set, and the
/// count resolves to -1. Rendering is always allowed and the mode is always Multiple.
/// </summary>
internal sealed class ImageSetBehavior : ImageVisualBase
{
    bool hasStringDataSource;

    int hasIconImage;

    public ImageSetBehavior()
    {
    }

    public bool GetFlag()
    {
        return this.hasStringDataSource;
    }

    public void SetFlag(bool value)
    {
        this.hasStringDataSource = value;
    }

    public int GetLimit()
    {
        return this.hasIconImage;
    }

    public void SetLimit(int value)
    {
        this.hasIconImage = value;
    }

    #region ImageVisualBase Overriden Members

    protected override bool CanRender()
    {
        return true;
    }

    protected override bool ShouldRefresh()
    {
        return this.NeedsImage();
    }

    protected override bool NeedsImage()
    {
        if (this.GetFlag())
        {
            return true;
        }

        var p = this.GetIconSource() as ImageSource2;

        return p != null && !p.IsImageSet;
    }

    protected override int ResolveCount(int imagesCount)
    {
        if (!this.GetFlag())
        {
            return -1;
        }

        return this.GetLimit();
    }

    protected override ValueMode ResolveMode(ValueMode mode)
    {
        return ValueMode.Multiple;
    }

    #endregion ImageVisualBase Overriden Members
}
