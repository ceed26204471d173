/*
 * Option holders for editor and list views. ListViewParameters defaults to a list without edit or
 * delete that shows each item's Name, and both delegate fields stay null until a caller supplies
 * click handlers.
 */
using System;
using System.Xml.Serialization;

namespace AlveMex.Data
{
	public class EditorOptions
	{
		public bool IsDeleteButtonVisible { get; set; }
		public bool IsNameEntryVisible { get; set; } = true;
	}

	public class ListViewParameters
	{
		public bool IsDeleteEnabled { get; set; } = false;
		public bool IsEditEnabled { get; set; } = false;
		public string IconPath { get; set; } = null;
		public string NamePath { get; set; } = nameof(Group.Name);
		public string AddButtonText { get; set; } = null;
		public FontSymbol AddSymbol { get; set; } = FontSymbol.None;
		public Action<System.Threading.CancellationToken> AddItemClicked = null;
		public Action<object> ItemClicked = null;
	}
}
