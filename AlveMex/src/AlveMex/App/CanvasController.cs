using System.Collections.Concurrent;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
internal sealed class CanvasController : LayoutController
{
    public CanvasController() : base(new AbsoluteLayout())
    {
    }

    /// <summary>
    /// The cast holds because the constructor always passes an AbsoluteLayout.
    /// </summary>
    public AbsoluteLayout GetLayout()
    {
        return (AbsoluteLayout)base.Control;
    }

    /// <summary>
    /// Children sit at their Canvas.Left/Canvas.Top position, at their own size.
    /// </summary>
    public override void AddChild(ViewController child, Data.BaseControl1 data)
    {
        GetLayout().Children.Add(child.GetView(), new Point(data.Left, data.Top));
    }
}
}
