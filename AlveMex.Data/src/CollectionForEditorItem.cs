/*
 * An immutable value-and-label pair for editor pick lists; it serves as its own IconSource, so a
 * view reads DisplayName and Icon from the item itself.
 */
namespace AlveMex.Data
{
	public class CollectionForEditorItem : INameAndIcon
	{
		public CollectionForEditorItem(object value, string displayName, string icon = null)
		{
			Value = value;
			DisplayName = displayName;
			Icon = icon;
		}
		public object Value { get; }
		public string DisplayName { get; }
		public INameAndIcon IconSource
		{
			get
			{
				return this;
			}
		}
		public string Icon { get; }
	}
}
