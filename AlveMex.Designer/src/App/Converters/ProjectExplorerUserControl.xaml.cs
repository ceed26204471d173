using AlveMex;
using AlveMex.Data;
using ICSharpCode.WpfDesign.Designer;
using ICSharpCode.WpfDesign.Designer.OutlineView;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Converters{
	public sealed partial class TabOutlinePanel : UserControl
	{
		public TabOutlinePanel()
		{
			InitializeComponent() ;
			AppModel.SelectedTabChanged += AppModel_SelectedTabChanged ;
			TreeView.AddCommandHandler(ApplicationCommands.Copy, Copy, CanCopy) ;
			TreeView.AddCommandHandler(ApplicationCommands.Paste, Paste, CanPaste) ;
			TreeView.AddCommandHandler(ApplicationCommands.Delete, Delete, CanDelete) ;
		}
		
		private AppViewModel AppModel => AppViewModel.Current;
		
		/// <summary>
		/// Copy follows the Delete rule: a selection that includes the root item disables it.
		/// </summary>
		private bool CanCopy() => CanDelete();

		private bool CanDelete()
		{
			// Root nodeye herhangi bir işlem yapma yetkisi verme
			foreach (DragTreeViewItem selected in TreeView.Selection.ToArray())
				if (selected == RootItem)
					return false;
			// An empty selection also passes, so Copy checks for it itself.
			return true;
		}

		private IList GetContainerList()
		{
			// Eğer seçilmiş birşey yoksa Liste null olarak geri döner. [Boş Liste demek değil]
			DragTreeViewItem selected = TreeView.Selection.FirstOrDefault();
			if (selected != null)
			{
				// Eğer Seçili olan şey Drag uygun bir Items kapsayıcısıysa, Kendi Listesini geri Döndürür
				IList selectedList = TreeView.GetTabCollection(selected) ;
				if (selectedList != null) return selectedList ;
				
				// Eğer Seçili olan şey, Liste İçindeki Elementten biriyse, onu içeren Listeyi Geri Döndürür.
				return TreeView.GetTabbedPageTabs(selected) ;
			}
			return null ;
		}

		private bool CanPaste()
		{
			// Clipboard access can throw while another process holds the clipboard; the error is
			// shown and Paste stays disabled.
			try
			{
				// Liste Boşsa veya Clipboarddaki eleman tanınmayan eleman ise, fonksiyon hata döndürür, devam etmez
				if (GetContainerList() != null && Clipboard.ContainsText() && Clipboard.GetText().Contains("**CodeEditor ClipboardData**"))
				{
					// Sakıntı yoksa Paste butonu aktif olabilir.
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Project Paste Batch", MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}
		}

		private void AppModel_SelectedTabChanged(object sender, Tab e)
		{
			// The walk starts at the root, so every realized item bound to e ends selected and all
			// others are deselected.
			AppModel_SelectedTabChanged(RootItem, e);
			// Return From MainPage
			if(e == null)
				MultiSelectTreeView.MultiSelectTreeView.SetIsItemSelected(RootItem, true);
		}

		private void AppModel_SelectedTabChanged(DragTreeViewItem tri, Tab e)
		{
			if (tri.DataContext == e)
				MultiSelectTreeView.MultiSelectTreeView.SetIsItemSelected(tri, true);
			else
				MultiSelectTreeView.MultiSelectTreeView.SetIsItemSelected(tri, false);
			// ContainerFromItem returns null for items whose containers are not generated, such as
			// children of collapsed nodes, so those subtrees are skipped.
			foreach (var item in tri.Items)
				if (tri.ItemContainerGenerator.ContainerFromItem(item) is DragTreeViewItem drag)
				{
					// önce yavruları tara
					AppModel_SelectedTabChanged(drag, e);
				}
			return ;
		}

		private void Copy()
		{
			try
			{
				// Override manuel copy button 
				var selectedItems = TreeView.Selection.Select(a => a.DataContext).ToArray();
				var selectedNode = selectedItems.FirstOrDefault();
				if (selectedItems.Length != 0 && selectedNode != null)
					Clipboard.SetText(AlveMex.Designer.SerializationHelper.Serialize(new ClipboardData() { Location = AppModel.ProjectDirectory, Items = selectedItems }));
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Project Paste Batch", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void Delete()
		{
			foreach (DragTreeViewItem selected in TreeView.Selection.ToArray())
			{
				// Let kendi Container Listesinden Sil
				var value = selected.DataContext ;
				// Only items bound to a Tab are removed; other selected items are ignored, but the
				// file is still marked dirty.
				if(value is Tab tab)
					AppModel.DeleteTab(value as Tab) ;
			}
			AppModel.IsFileDirty = true ;
		}

		private void Paste()
		{
			try
			{
				// Container Listesi Null ise Menü Gosterme
				var container = GetContainerList() ;
				// A file drop list on the clipboard, such as files copied from disk, is not read
				// as copied tabs.
				if(container != null && !Clipboard.ContainsFileDropList())
				{
					var clipboard = AlveMex.Designer.SerializationHelper.DeserializeClipboardData() ;
					if(clipboard != null)
						foreach (var item in clipboard.Items)
						{
							// Only deserialized Tab items are kept, and each is appended to the
							// end of the target list.
							if(item is Tab)
								container.Add(item) ;
						}
					AppModel.IsFileDirty = true ;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Project Paste Batch", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
	}
}
