using AlveMex.App.PropertyControllers;
using Xamarin.Forms;

namespace AlveMex.App
{
    /// <summary>
    /// A Grid; children take their Grid.Row/Column/RowSpan/ColumnSpan from the page data.
    /// </summary>
    internal sealed class GridController : LayoutController
    {
        public new Xamarin.Forms.Grid Control => (Xamarin.Forms.Grid)View;

        public GridController() : base(new Xamarin.Forms.Grid())
        {
            Control.RowSpacing = 0;
            Control.ColumnSpacing = 0;
        }

        public override void AddChild(ViewController child, Data.BaseControl1 data)
        {
            View view = child.GetView();
            Xamarin.Forms.Grid.SetRow(view, data.Row);
            Xamarin.Forms.Grid.SetColumn(view, data.Column);
            Xamarin.Forms.Grid.SetRowSpan(view, data.RowSpan);
            Xamarin.Forms.Grid.SetColumnSpan(view, data.ColumnSpan);
            Control.Children.Add(view);
        }
    }
}
