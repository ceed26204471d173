/*
 * Modal WPF message window: paired getters and setters read and write the message, checkbox label
 * and button captions, and OK or Cancel sets DialogResult, which closes a window opened by
 * ShowDialog and becomes its return value.
 */
using System.Windows;

namespace App.Converters;

public sealed partial class MessageDialog : Window
{
	public bool IsChecked => OptionCheckBox.IsChecked.Value;

	public MessageDialog()
	{
		InitializeComponent();
	}

	public string GetMessageText()
	{
		return MessageText.Text;
	}

	public void SetMessageText(string a)
	{
		MessageText.Text = a;
	}

	public string GetOptionText()
	{
		// Yields null when the content is not a string.
		return OptionCheckBox.Content as string;
	}

	public void SetOptionText(string a)
	{
		OptionCheckBox.Content = a;
	}

	public string GetOkText()
	{
		return OkButton.Content as string;
	}

	public void SetOkText(string a)
	{
		OkButton.Content = a;
	}

	public string GetCancelText()
	{
		return CancelButton.Content as string;
	}

	public void SetCancelText(string a)
	{
		CancelButton.Content = a;
	}

	private void OnCancelClick(object a, RoutedEventArgs e)
	{
		DialogResult = false;
	}

	private void OnOkClick(object a, RoutedEventArgs e)
	{
		DialogResult = true;
	}
}
