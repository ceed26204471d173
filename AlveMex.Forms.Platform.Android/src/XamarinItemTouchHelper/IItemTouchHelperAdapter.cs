/*
 * Declares the callbacks that connect item moves, dismissals, drag starts and selection state
 * between a RecyclerView, its adapter and its view holders.
 */
using AndroidX.RecyclerView.Widget;

namespace XamarinItemTouchHelper
{
    public interface IItemTouchHelperAdapter
    {
        bool OnItemMove(int fromPosition, int toPosition);
        void OnItemDismiss(int position);
    }

    public interface IOnStartDragListener
    {
        void OnStartDrag(RecyclerView.ViewHolder viewHolder);
    }

    public interface IItemTouchHelperViewHolder
    {
        void OnItemSelected();

        void OnItemClear();
    }
}
