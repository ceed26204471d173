using Xamarin.Forms;

namespace AlveMex.App
{
    /// <summary>
    /// A panel: its child controllers are added to the layout's children.
    /// </summary>
    internal abstract class LayoutController : ViewController
    {
        public Layout Control => (Layout)View;

        protected LayoutController(Layout layout)
            : base(layout)
        {
        }

        public virtual void AddChild(ViewController child, Data.BaseControl1 data)
        {
            if (Control is Layout<View> layout)
                layout.Children.Add(child.GetView());
            else if (Control is ContentView contentView)
                contentView.Content = child.GetView();
            else if (Control is ScrollView scrollView)
                scrollView.Content = child.GetView();
        }
    }
}
