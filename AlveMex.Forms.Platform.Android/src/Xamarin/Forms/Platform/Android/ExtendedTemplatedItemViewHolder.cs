/*
 * A templated item view holder that always passes true as the third argument to the base
 * constructor.
 */
namespace Xamarin.Forms.Platform.Android
{
    class ExtendedTemplatedItemViewHolder : TemplatedItemViewHolder
    {
        public ExtendedTemplatedItemViewHolder(ItemContentView itemContentView, DataTemplate template) : base(itemContentView, template, true)
        {
        }
    }
}
