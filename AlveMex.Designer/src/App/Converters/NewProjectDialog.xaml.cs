/*
 * ToolWindowBase dialog whose OK and Cancel handlers set DialogResult to true or false, closing a
 * window opened by ShowDialog.
 */
using System.Windows;

namespace App.Converters;

public sealed partial class NewProjectDialog : ToolWindowBase
{
	public NewProjectDialog()
	{
		InitializeComponent();
	}

	private void OnOkClick(object a, RoutedEventArgs e)
	{
		DialogResult = true;
	}

	private void OnCancelClick(object a, RoutedEventArgs e)
	{
		DialogResult = false;
	}
}
