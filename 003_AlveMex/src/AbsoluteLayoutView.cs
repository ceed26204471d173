using System.Collections.Concurrent;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

internal sealed class AbsoluteLayoutView : LayoutWrapper
{
    public AbsoluteLayoutView() : base(new AbsoluteLayout())
    {
    }

    /// <summary>
    /// The cast holds because the constructor always passes an AbsoluteLayout.
    /// </summary>
    public AbsoluteLayout GetLayout()
    {
        return (AbsoluteLayout)base.a();
    }
}
