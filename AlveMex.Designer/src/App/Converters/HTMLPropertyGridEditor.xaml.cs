/*
 * Edits Html values in the property grid: a button opens a script editor dialog holding the
 * current value as text and, when it is accepted, writes the edited text back through the data
 * context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;
using AlveMex.Controls;
using AlveMex.Data;

namespace App.Converters
{
	[TypeEditor(typeof(Html))]
	public sealed partial class HtmlPropertyEditor : PropertyEditorBase
	{
		public HtmlPropertyEditor()
		{
			InitializeComponent() ;
		}

		string GetCurrentValue()
		{
			if (DataContext is PropertyNode)
				return (DataContext as PropertyNode).Value?.ToString();
			else if (DataContext is PropertyEditorControl)
				return (DataContext as PropertyEditorControl).Value?.ToString();
			throw new ArgumentNullException() ;
		}

		void SetCurrentValue(string text)
		{
			// A PropertyNode context receives a new Html wrapping the text, while a
			// PropertyEditorControl context receives the plain string.
			if (DataContext is PropertyNode)
				(DataContext as PropertyNode).Value = new Html(text);
			else if (DataContext is PropertyEditorControl)
				(DataContext as PropertyEditorControl).Value = text;
			else throw new ArgumentNullException();
		}

		void EditButtonClick(object sender, RoutedEventArgs e)
		{
			var open = true;
			var window = new ScriptEditorWindow();
			window.Text = GetCurrentValue();
			// ShowDialog returns a nullable bool, so only an accepted dialog (true) saves; a
			// cancelled or null result leaves the value as it was.
			if (window.ShowDialog() == open)
			{
				SetCurrentValue(window.Text);
			}
		}
	}
}
