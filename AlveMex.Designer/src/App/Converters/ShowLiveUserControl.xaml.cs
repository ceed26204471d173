/*
 * Hosts a publish button and a folder button, both backed by the application view model taken from
 * the data context.
 */
using AlveMex;
using System.Windows;
using System.Windows.Controls;

namespace App.Converters
{
	public sealed partial class ToolPanel : UserControl
	{
		public ToolPanel()
		{
			InitializeComponent();
		}
		private AppViewModel ViewModel => (AppViewModel) DataContext;

		/// <summary>
		/// Uses the view model's quick publish when it is enabled; otherwise it falls back to the
		/// main window's publish menu handler, which needs the main window to be a MainWindow3.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Normalde quickpublish varsa o devreye girer.
			if(ViewModel.QuickPublishEnable)
				ViewModel.QuickPublish();
			else
				((MainWindow3)System.Windows.Application.Current.MainWindow).PublishMenuButton_Click() ;
		}

		private void SelectFolder_Click(object sender, RoutedEventArgs e)
		{
			// Folder Browser çünkü System.Windows.Form.SaveFileDialog yetersizlik yapıyor.
			var dialog = new System.Windows.Forms.FolderBrowserDialog() ;
			dialog.Description = "Select the directory that you want to use as the default.";
			dialog.ShowNewFolderButton = true;
			if(dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				MessageBox.Show("Augh! MS"+(char)160+"Windows Shell");
		}
	}
}
