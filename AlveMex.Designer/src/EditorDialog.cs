/*
 * Builds a modal WPF form at run time from the writable properties of an object supplied by an
 * IEditor, binds the generated controls to that object, and saves through the editor when OK is
 * pressed. The constructor stores the editor and hands the dialog to it as its presenter.
 * ShowEditor then reflects over the edited object's type, picks a control for each property from
 * the editor's requested editor type and the property's CLR type, records the controls in the
 * fields list and shows the dialog. Field visibility is asked of the editor again after selection
 * changes and after failed saves. Closing the window runs EndEditing, which cancels pending save
 * work, notifies the editor and drops the editor and the field list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using App.Converters;
using AlveMex.Data;
using TextBox = System.Windows.Controls.TextBox;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using StackPanel = System.Windows.Controls.StackPanel;
using Orientation = System.Windows.Controls.Orientation;
using Binding = System.Windows.Data.Binding;
using AlveMex.Cryptography;

internal sealed class EditorDialog : ToolWindowBase, IEditorPresenter
{
	private string title;
	private bool isReadOnly;
	private IEditor editor;
	private EditorResult result;
	private IEnumerable<string> existingNames;
	/// <summary>
	/// Name held by the edited object when the form was built; it is passed with existingNames to
	/// the application's name validation on OK.
	/// </summary>
	private string originalName;
	private PropertyInfo nameProperty;
	private TextBox nameTextBox;
	/// <summary>
	/// Readonly and false unless EditorOptions were passed to the constructor.
	/// </summary>
	private readonly bool isNameEntryVisible;
	/// <summary>
	/// Cancelled in EndEditing, so awaits in OnOkClick that finish after the window has closed stop
	/// instead of continuing the save.
	/// </summary>
	private readonly CancellationTokenSource closeTokenSource;
	private readonly CancellationToken closeToken;
	/// <summary>
	/// Limits the editor's OnAppearing callback to a single call per dialog.
	/// </summary>
	private bool hasAppeared;
	/// <summary>
	/// Makes the teardown in EndEditing run at most once.
	/// </summary>
	private bool isClosed;
	/// <summary>
	/// One entry per generated control that ended up on the form. EndEditing sets it to null, so
	/// UpdateVisibility and StorePassword must not run after the window closes.
	/// </summary>
	private List<EditorField> fields = new List<EditorField>();

	public EditorDialog(IEditor editor, EditorOptions editorOptions = null)
	{
		// The token is taken once and exposed through CloseCancellationToken; it becomes cancelled
		// when EndEditing runs.
		closeTokenSource = new CancellationTokenSource();
		closeToken = closeTokenSource.Token;

		SetEditor(editor);

		if (editorOptions != null)
		{
			isNameEntryVisible = editorOptions.IsNameEntryVisible;
		}

		// The editor receives the presenter before any controls exist; ShowEditor calls
		// OnPresented again once the content has been built.
		GetEditor().OnPresented(this);
	}

	public string GetTitle()
	{
		return title;
	}

	public void SetTitle(string value)
	{
		title = value;
	}

	public bool IsReadOnly()
	{
		return isReadOnly;
	}

	public void SetReadOnly(bool value)
	{
		isReadOnly = value;
	}

	public object GetEditObject()
	{
		return GetEditor()?.EditObject;
	}

	public IEditor GetEditor()
	{
		return editor;
	}

	private void SetEditor(IEditor value)
	{
		editor = value;
	}

	public EditorResult GetResult()
	{
		return result;
	}

	private void SetResult(EditorResult value)
	{
		result = value;
	}

	public bool IsNameEntryVisible()
	{
		return isNameEntryVisible;
	}

	public CancellationToken CloseCancellationToken
	{
		get { return closeToken; }
	}

	/// <summary>
	/// Explicit interface member that lets the editor read and set the window's own Opacity.
	/// </summary>
	double IEditorPresenter.Opacity
	{
		get { return this.Opacity; }
		set { this.Opacity = value; }
	}

	/// <summary>
	/// One property name is mapped to a fixed text from the string table; every other name is split
	/// into words, so "ServerName" becomes "Server Name".
	/// </summary>
	public string GetDisplayName(string propertyName)
	{
		if (propertyName == StringTable.Get(1892173338))
		{
			return StringTable.Get(1892173544);
		}

		return SplitWords(propertyName, true);
	}

	/// <summary>
	/// Flags a BaseDeviceSource as being edited for as long as the dialog is open; EndEditing
	/// clears the flag.
	/// </summary>
	protected void BeginEditing()
	{
		if (GetEditObject() is BaseDeviceSource)
		{
			((BaseDeviceSource) GetEditObject()).Editing = true;
		}

		if (!hasAppeared)
		{
			hasAppeared = true;
			GetEditor().OnAppearing();
		}
	}

	/// <summary>
	/// Order matters: the token is cancelled first so a save still awaiting sees the close, then
	/// the device flag is cleared and the editor gets the result. The result is Save only if OK
	/// completed; the editor and fields are released last.
	/// </summary>
	private void EndEditing()
	{
		if (isClosed)
		{
			return;
		}

		isClosed = true;

		// Cancel and Dispose only run while no cancellation has been requested yet.
		if (!closeTokenSource.IsCancellationRequested)
		{
			closeTokenSource.Cancel();
			closeTokenSource.Dispose();
		}

		if (GetEditObject() is BaseDeviceSource)
		{
			((BaseDeviceSource) GetEditObject()).Editing = false;
		}

		GetEditor().OnClose(GetResult());
		SetEditor(null);
		fields = null;
	}

	/// <summary>
	/// Needs an editor with a non-null EditObject. Builds the whole form, then blocks in
	/// ShowDialog; OnClosed, and with it EndEditing, has already run when the nullable DialogResult
	/// is returned.
	/// </summary>
	public bool? ShowEditor(IEnumerable<string> names)
	{
		// Runs before the layout so that OnAppearing happens before the editor is asked for its
		// description, group owner and per-property settings.
		BeginEditing();
		existingNames = names;

		var objectType = GetEditObject().GetType();
		this.SetTargetType(objectType);

		SizeToContent = SizeToContent.Height;
		Width = 414;
		WindowStartupLocation = WindowStartupLocation.CenterOwner;
		ShowInTaskbar = false;
		ResizeMode = ResizeMode.NoResize;

		// Binding paths are plain property names resolved against the edited object; controls for
		// plugin settings replace this with their own DataContext.
		DataContext = GetEditObject();

		var stackPanel = new StackPanel()
		{
			Margin = new Thickness(11, 8, 11, 11)
		};

		// Tells the name entry whether index 0 already holds the description, so the name label
		// and box go directly after it.
		var hasDescription = false;

		if (GetEditor().GetDescription() != null)
		{
			hasDescription = true;

			stackPanel.Children.Add(CreateDescriptionElement(GetEditor().GetDescription()));
		}

		var groupOwner = GetEditor().GetGroupOwner();

		if (IsNameEntryVisible())
		{
			var nameInfo = objectType.GetRuntimeProperty(StringTable.Get(1892160194));

			if (nameInfo != null)
			{
				this.nameProperty = nameInfo;
				// The name is read even in read-only mode; the text box is only created when
				// editing is allowed.
				this.originalName = this.nameProperty.GetValue(GetEditObject()) as string;

				if (!IsReadOnly())
				{
					var insertIndex = hasDescription ? 1 : 0;

					nameTextBox = CreateNameTextBox();
					nameTextBox.Text = this.originalName;
					stackPanel.Children.Insert(insertIndex, CreateLabel(StringTable.Get(1892160194)));
					stackPanel.Children.Insert(insertIndex + 1, nameTextBox);
				}
			}
		}

		foreach (var property in objectType.GetRuntimeProperties())
		{
			// With neither BrowsableAttribute nor EditorBrowsableAttribute present, the property
			// counts as visible only if it carries the application's EditorAttribute; with either
			// one present it starts as visible. For example, a bare property with no attributes
			// yields false.
			var visible = !property.CustomAttributes.Any(x => x.AttributeType == typeof(BrowsableAttribute))
			              && !property.CustomAttributes.Any(x => x.AttributeType == typeof(EditorBrowsableAttribute))
				? property.CustomAttributes.Any(x => x.AttributeType == typeof(AlveMex.Data.EditorAttribute))
				: true;

			// Properties without a setter never get a control, even if an editor type is requested
			// for them.
			if (property.Name == StringTable.Get(1892160194) || !property.CanWrite)
			{
				continue; //The name is handled separately, read-only properties are skipped
			}

			var value = property.GetValue(GetEditObject());
			var propertyName = property.Name;
			TextBlock label = null;
			Control control = null;

			GetEditor().GetLabel(propertyName, GetDisplayName(propertyName));
			var itemsSource = GetEditor().GetItemsSource(propertyName);
			var attribute =
				property.GetCustomAttribute<AlveMex.Data.EditorAttribute>();
			// The attribute gives the default editor type, and the editor may still override it
			// per property.
			var editorType = attribute?.EditorType ?? EditorType.Default;
			editorType = GetEditor().GetEditorType(propertyName, editorType);

			// For a Plugin object this property is replaced by one label and input per setting.
			// The continue skips the switch, so these inputs never enter fields and are not
			// refreshed by UpdateVisibility. If the object is not a Plugin, the property falls
			// through to the normal switch.
			if (propertyName == StringTable.Get(1892173896))
			{
				var plugin = GetEditObject() as AlveMex.Data.Plugin;

				if (plugin != null)
				{
					if (plugin.Settings != null)
					{
						var pluginSettingValueProperty =
							typeof(PluginSetting).GetRuntimeProperty(StringTable.Get(1892158035));

						foreach (var pluginSetting in plugin.Settings)
						{
							var header = CreateLabel(pluginSetting.Name);

							// A setting with this name gets a PasswordBox that writes the same
							// setting property the text boxes bind to, on lost focus.
							if (pluginSetting.Name == StringTable.Get(1892160051))
							{
								control = CreatePasswordBox(pluginSettingValueProperty, pluginSetting);
							}
							else
							{
								control = CreateTextBox(StringTable.Get(1892158035));
							}

							control.DataContext = pluginSetting;

							stackPanel.Children.Add(header);
							stackPanel.Children.Add(control);
						}
					}

					continue;
				}
			}

			// Editor types not listed here throw NotSupportedException; Unavailable leaves the
			// control null, so neither a label nor a field is added.
			switch (editorType)
			{
				case EditorType.AutoSuggestBox:
					control = CreateEditableComboBox(property, itemsSource);
					break;
				case EditorType.ComboBoxAlternate:
					control = CreateComboBox(propertyName, itemsSource);
					break;
				case EditorType.ReadOnly:
					control = CreateReadOnlyTextBox(propertyName);
					break;
				case EditorType.EncryptedPasswordBox:
					control = CreateProtectedPasswordBox(propertyName, value as string);
					break;
				case EditorType.PasswordBox:
					control = CreatePasswordBox(property, GetEditObject());
					break;
				case EditorType.RichTextBox:
					control = CreateRichTextBox(propertyName, value as string);
					break;
				case EditorType.Unavailable:
					control = null;
					break;
				case EditorType.Default:
					// Checks in order: an items source wins; then enum, int, bool, list, one named
					// text property, types outside a namespace prefix, and finally a plain text
					// box.
					if (itemsSource != null)
					{
						control = CreateComboBox(propertyName, itemsSource);
					}
					else
					{
						// Offers every enum value, using the value itself as the item and its
						// ToString as the display text.
						if (property.PropertyType.IsEnum)
						{
							var slctItemsSource = new CollectionForEditor();
							slctItemsSource.AddRange(Enum.GetValues(property.PropertyType)
								.Cast<object>()
								.Select(x => new CollectionForEditorItem(x, x.ToString())));

							control = CreateComboBox(propertyName, slctItemsSource);
						}
						else if (property.PropertyType == typeof(int))
						{
							control = CreateNumericUpDown(propertyName);
						}
						else if (property.PropertyType == typeof(bool))
						{
							control = CreateCheckBox(propertyName);
						}
						else if (typeof(IList).IsAssignableFrom(property.PropertyType))
						{
							// A null list is replaced with a new instance from the property type's
							// parameterless constructor so the list editor has something to
							// change.
							var list = property.GetValue(GetEditObject()) as IList;

							if (list == null)
							{
								property.SetValue(GetEditObject(),
									Activator.CreateInstance(property.PropertyType));

								list = property.GetValue(GetEditObject()) as IList;
							}

							// CreateListViewer returns null when the editor supplies no list view
							// parameters, in which case the property is left off the form.
							if (list != null)
							{
								control = CreateListViewer(propertyName, list);
							}
						}
						else if (property.Name == StringTable.Get(1892173518))
						{
							control = CreateRichTextBox(propertyName, value as string);
						}
						else if (!property.PropertyType.Namespace
							.StartsWith(StringTable.Get(1892173528)))
						{
							// Such properties are edited in a nested dialog, not inline.
							control = CreateTypeSelector(property);
						}
						else
						{
							control = CreateTextBox(propertyName);
						}
					}

					break;
				default:
					throw new NotSupportedException();
			}

			if (control != null)
			{
				if (label == null)
				{
					label = CreateLabel(GetEditor().GetLabel(propertyName,
						SplitWords(propertyName, true)));
				}

				// EditorBrowsableState.Never forces the starting visibility to false; the editor
				// has the final say in IsVisible.
				var editable = (property.GetCustomAttribute(typeof(EditorBrowsableAttribute)) as
					               EditorBrowsableAttribute)
					               ?.State == EditorBrowsableState.Never
					? false
					: visible;

				var isVisible = GetEditor().IsVisible(property.Name, editable);

				control.Visibility = ToVisibility(isVisible);
				label.Visibility = ToVisibility(isVisible);

				// Labels and controls are stored together so UpdateVisibility can show or hide
				// them as a pair.
				fields.Add(new EditorField(property.Name, control, label,
					GetEditor().GetDependencies(propertyName), property));

				// When the editor names a group owner property and this property has a group
				// value, IsEnabled of label and control follows the owner's value through
				// EnabledConverter.
				if (groupOwner != null
				    && GetEditor().GetGroupValue(property.Name) != null)
				{
					var groupvalue = GetEditor().GetGroupValue(property.Name);

					BindEnabledToGroup(label, groupOwner, groupvalue);
					BindEnabledToGroup(control, groupOwner, groupvalue);
				}

				stackPanel.Children.Add(label);
				stackPanel.Children.Add(control);
			}
		}

		// Right-aligned row holding the OK and Cancel buttons below all fields.
		var stackPanel1 = new StackPanel()
		{
			Orientation = Orientation.Horizontal,
			HorizontalAlignment = HorizontalAlignment.Right,
			Margin = new Thickness(0, 6, 0, 0)
		};

		stackPanel1.Children.Add(CreateOkButton());
		stackPanel1.Children.Add(CreateCancelButton());

		stackPanel.Children.Add(stackPanel1);

		this.Content = stackPanel;

		// Second call to OnPresented, now with the complete content in place.
		GetEditor().OnPresented(this);

		return ShowDialog();
	}

	/// <summary>
	/// Skipped until the window is loaded, so selection changes raised while the initial bindings
	/// apply do not re-evaluate visibility.
	/// </summary>
	private void RefreshAfterChange(string name)
	{
		if (IsLoaded)
		{
			UpdateVisibility();
		}
	}

	/// <summary>
	/// IsDefault lets Enter trigger OK; the Cancel button's IsCancel does the same for Escape, and
	/// setting DialogResult closes the window.
	/// </summary>
	private Button CreateOkButton()
	{
		var okButton = new Button
		{
			Margin = new Thickness(3),
			IsDefault = true,
			Width = 65,
			Height = 25,
			Content = StringTable.Get(1892173315)
		};

		okButton.Click += OnOkClick;

		return okButton;
	}

	private Button CreateCancelButton()
	{
		var cancelButton = new Button
		{
			Margin = new Thickness(3),
			IsCancel = true,
			Width = 65,
			Height = 25,
			Content = StringTable.Get(1892173483)
		};

		cancelButton.Click += OnCancelClick;

		return cancelButton;
	}

	private TextBlock CreateDescriptionElement(string text)
	{
		return new TextBlock()
		{
			Margin = new Thickness(3, 5, 3, 2),
			Text = text,
			TextWrapping = TextWrapping.Wrap
		};
	}

	/// <summary>
	/// Every label gets the same suffix from the string table after its text.
	/// </summary>
	private TextBlock CreateLabel(string text)
	{
		return new TextBlock()
		{
			Margin = new Thickness(3, 5, 3, 2),
			Text = text + StringTable.Get(1892173478)
		};
	}

	private TextBox CreateNameTextBox()
	{
		return new TextBox()
		{
			Margin = new Thickness(3)
		};
	}

	/// <summary>
	/// The source is updated on every keystroke. The two property names checked below also accept
	/// Enter, which allows multi-line text.
	/// </summary>
	private TextBox CreateTextBox(string propertyName)
	{
		var textBox = new TextBox
		{
			Margin = new Thickness(3)
		};

		textBox.SetBinding(TextBox.TextProperty, new Binding(propertyName)
		{
			UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
		});

		if (propertyName == StringTable.Get(1892162406) || propertyName == StringTable.Get(1892162193))
		{
			textBox.AcceptsReturn = true;
		}

		return textBox;
	}

	private TextBox CreateReadOnlyTextBox(string propertyName)
	{
		var textBox = new TextBox
		{
			IsReadOnly = true,
			Margin = new Thickness(3)
		};

		textBox.SetBinding(TextBox.TextProperty, propertyName);

		return textBox;
	}

	/// <summary>
	/// Shows the property type's name in a formatted text; the button opens a nested editor for
	/// that value.
	/// </summary>
	private PropertyEditorBase CreateTypeSelector(PropertyInfo property)
	{
		var typeSelector = new PropertyEditorBase()
		{
			Margin = new Thickness(3),
			Text = string.Format(StringTable.Get(1892173502), property.PropertyType.Name)
		};

		typeSelector.ButtonClick +=
			(s, a) => { EditPropertyObject(property); };

		return typeSelector;
	}

	/// <summary>
	/// Edits a copy from ObjectCloner.Clone, or a new instance when the value is null. The copy is
	/// written back only when the nested dialog returns true; false or null leaves the property
	/// unchanged.
	/// </summary>
	private void EditPropertyObject(PropertyInfo property)
	{
		var applyResult = true;

		var type = property.PropertyType;
		var value = property.GetValue(GetEditObject());

		if (value == null)
		{
			value = Activator.CreateInstance(type);
		}
		else
		{
			value = ObjectCloner.Clone(value);
		}

		// No options are passed, so the nested dialog shows no name entry and gets an empty name
		// list.
		var editor = new EditorDialog(new GenericObjectEditor(value, null));
		editor.Title = SplitWords(type.Name, true);
		editor.Owner = this;

		var result = editor.ShowEditor(new string[0]);

		if (result.GetValueOrDefault() == applyResult && result.HasValue)
		{
			property.SetValue(GetEditObject(), value);
		}
	}

	public string[] GetPropertiesChanged()
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// The button passes the list object itself to ListEditorWindow, not a copy.
	/// </summary>
	private PropertyEditorBase CreateListViewer(string propertyName, IList list)
	{
		if (GetEditor().GetListViewParameters(propertyName) != null)
		{
			var listViewer = new PropertyEditorBase()
			{
				Margin = new Thickness(3),
				Text = StringTable.Get(1892173450)
			};

			listViewer.ButtonClick += (s, a) => { ShowListEditor(list); };

			return listViewer;
		}

		return null;
	}

	private void ShowListEditor(IList list)
	{
		var window = new ListEditorWindow();
		window.Actions = list;
		window.ShowDialog();
	}

	private CheckBox CreateCheckBox(string propertyName)
	{
		var checkBox = new CheckBox()
		{
			Margin = new Thickness(3)
		};

		checkBox.SetBinding(ToggleButton.IsCheckedProperty, propertyName);

		return checkBox;
	}

	/// <summary>
	/// Minimum is int.MinValue so that negative integers can be entered.
	/// </summary>
	private NumericUpDown CreateNumericUpDown(string property)
	{
		var numericUpDown = new NumericUpDown()
		{
			Margin = new Thickness(3),
			Format = StringTable.Get(1892169939),
			Minimum = int.MinValue,
			Increment = 1
		};

		numericUpDown.SetBinding(BoundValueBase<int>.ValueProperty, new Binding(property)
		{
			UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
		});

		return numericUpDown;
	}

	/// <summary>
	/// PasswordBox.Password cannot be data-bound in WPF, so the value is copied in once and written
	/// back through reflection when focus leaves the box.
	/// </summary>
	private PasswordBox CreatePasswordBox(PropertyInfo property, object instance)
	{
		var passwordBox = new PasswordBox
		{
			Margin = new Thickness(3)
		};

		passwordBox.KeyDown += OnPasswordKeyDown;

		passwordBox.LostFocus += (s, a) => { property.SetValue(instance, passwordBox.Password); };

		passwordBox.Password = property.GetValue(instance) as string;

		return passwordBox;
	}

	/// <summary>
	/// Enter raises LostFocus by hand, so the store handler runs without focus moving away.
	/// </summary>
	private void OnPasswordKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			((PasswordBox) sender).RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent));
		}
	}

	/// <summary>
	/// Tries to decrypt the stored text; if decryption throws, the raw text is shown instead. On
	/// lost focus the entry is encrypted again and stored through StorePassword.
	/// </summary>
	private PasswordBox CreateProtectedPasswordBox(string propertyName, string something)
	{
		var value = something;

		try
		{
			value = Crypto.DecryptString(something);
		}
		catch
		{
		}

		var passwordBox = new PasswordBox()
		{
			Margin = new Thickness(3)
		};

		passwordBox.KeyDown += OnPasswordKeyDown;

		passwordBox.LostFocus += (s, a) => { StorePassword(propertyName); };

		passwordBox.Password = value;

		return passwordBox;
	}

	/// <summary>
	/// Finds the field by property name; if no field matches, the default struct has a null control
	/// and nothing is written.
	/// </summary>
	private void StorePassword(string name)
	{
		var field = fields
			.Where(x => x.GetName() == name)
			.FirstOrDefault();

		if (field.GetControl() is PasswordBox
		    && field.GetProperty() != null)
		{
			var protectedPassword = Crypto.EncryptString(((PasswordBox) field.GetControl()).Password);

			field.GetProperty().SetValue(GetEditObject(), protectedPassword);
		}
	}

	/// <summary>
	/// Selected and display values come from item members named in the string table; each selection
	/// change re-checks visibility, since other fields may depend on this value.
	/// </summary>
	private ComboBox CreateComboBox(string propertyName, CollectionForEditor slctItemsSource)
	{
		var comboBox = new ComboBox()
		{
			Margin = new Thickness(3),
			ItemsSource = slctItemsSource
		};
		comboBox.SetBinding(Selector.SelectedValueProperty, propertyName);

		comboBox.SelectionChanged += (s, a) => { RefreshAfterChange(propertyName); };

		comboBox.SelectedValuePath = StringTable.Get(1892158035);
		comboBox.DisplayMemberPath = StringTable.Get(1892162474);

		return comboBox;
	}

	/// <summary>
	/// The list offers only display names; whatever text is typed or picked is written straight
	/// into the property when the drop-down closes or focus leaves, then visibility is re-checked.
	/// </summary>
	private ComboBox CreateEditableComboBox(PropertyInfo property, CollectionForEditor
		slctItemsSource)
	{
		var comboBox = new ComboBoxBase();
		comboBox.Margin = new Thickness(3);
		comboBox.ItemsSource = slctItemsSource.Select(x => x.DisplayName).ToArray();

		void applyText()
		{
			property.SetValue(GetEditObject(), comboBox.Text);
			UpdateVisibility();
		}

		comboBox.DropDownClosed += (s, a) => applyText();
		comboBox.LostFocus += (s, a) => applyText();

		return comboBox;
	}

	/// <summary>
	/// Queues the action through Xamarin.Forms and returns without waiting for it.
	/// </summary>
	public void InvokeOnMainThread(Action action)
	{
		Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
	}

	/// <summary>
	/// Not bound: the text is loaded once as a single paragraph and read back in ApplyTextValues on
	/// OK.
	/// </summary>
	private RichTextBox CreateRichTextBox(string propertyName, string value)
	{
		var textBox = new RichTextBox
		{
			Margin = new Thickness(3),
			VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
			MinHeight = 75,
			MaxHeight = 220
		};

		textBox.Document.Blocks.Clear();

		textBox.Document.Blocks.Add(new Paragraph(new Run(value))
		{
			Margin = new Thickness(0)
		});

		return textBox;
	}

	private Visibility ToVisibility(bool visible)
	{
		if (visible)
		{
			return Visibility.Visible;
		}

		return Visibility.Collapsed;
	}

	/// <summary>
	/// The control's current visibility is passed as the default, and both elements change only
	/// when the editor's answer differs from it.
	/// </summary>
	private void UpdateVisibility()
	{
		foreach (var field in fields)
		{
			var isVisible = GetEditor().IsVisible(field.GetName(), field.GetControl().IsVisible);

			if (field.GetControl().IsVisible != isVisible)
			{
				field.GetLabel2().Visibility = ToVisibility(isVisible);
				field.GetControl().Visibility = ToVisibility(isVisible);
			}
		}
	}

	/// <summary>
	/// Copies the values that have no binding into the object: the name, and the text of every rich
	/// text box.
	/// </summary>
	private void ApplyTextValues()
	{
		if (!IsReadOnly() && nameProperty != null)
		{
			nameProperty.SetValue(GetEditObject(), nameTextBox.Text);
		}

		foreach (var field in fields)
		{
			if (field.GetControl() is RichTextBox)
			{
				var richTextBox = field.GetControl() as RichTextBox;
				var textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);

				// The text of a FlowDocument range ends with a paragraph break, so "abc\r\n" is
				// stored as "abc".
				var text = textRange.Text.TrimEnd('\r', '\n');
				field.GetProperty().SetValue(GetEditObject(), text);
			}
		}
	}

	/// <summary>
	/// Runs only when a name text box exists, which requires visible name entry, a name property
	/// and write access. Checks run in order: not empty, then the editor's ValidateName, then
	/// application-wide validation, which reports failure by throwing.
	/// </summary>
	private bool ValidateInput()
	{
		if (IsNameEntryVisible() && nameTextBox != null)
		{
			if (string.IsNullOrEmpty(nameTextBox.Text))
			{
				MessageBox.Show(this, StringTable.Get(1892155902), StringTable.Get(1892158397), MessageBoxButton.OK,
					MessageBoxImage.Hand);

				return false;
			}

			if (!GetEditor().ValidateName(nameTextBox.Text))
			{
				var msg = string.Format(StringTable.Get(1892155687), nameTextBox.Text);

				MessageBox.Show(this, msg, StringTable.Get(1892158397), MessageBoxButton.OK,
					MessageBoxImage.Hand);

				return false;
			}

			if (nameProperty != null && !IsReadOnly())
			{
				var propertyValue = nameTextBox.Text;

				try
				{
					AlveMex.AppViewModel.Current.ValidateName(propertyValue, originalName, existingNames);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, StringTable.Get(1892158217), MessageBoxButton.OK);

					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Disables the window while PrepareSave and Save run. After each await it stops if the window
	/// closed in the meantime. ApplyTextValues runs between the two, so PrepareSave still sees the
	/// unapplied name and rich text.
	/// </summary>
	private async void OnOkClick(object sender, RoutedEventArgs e)
	{
		if (!ValidateInput())
		{
			return;
		}

		try
		{
			IsEnabled = false;
			await GetEditor().PrepareSave(CloseCancellationToken);

			CloseCancellationToken.ThrowIfCancellationRequested();

			ApplyTextValues();

			await GetEditor().Save(CloseCancellationToken);

			CloseCancellationToken.ThrowIfCancellationRequested();

			SetResult(EditorResult.Save);
			// Setting DialogResult closes the window, and EndEditing then passes Save to the
			// editor.
			DialogResult = true;
		}
		catch (Exception ex)
		{
			// Errors that arrive after the window closed are dropped silently; otherwise the form
			// is enabled again and the message is shown.
			if (CloseCancellationToken.IsCancellationRequested)
			{
				return;
			}

			IsEnabled = true;

			UpdateVisibility();

			await AlveMex.App.App.Current.Manager.DisplayAlert(null, ex.Message, null, StringTable.Get(1892173315));
		}
	}

	/// <summary>
	/// Runs for OK, Cancel and the close box alike, so EndEditing always sees the window close.
	/// </summary>
	protected override void OnClosed(EventArgs e)
	{
		EndEditing();

		base.OnClosed(e);
	}

	private void OnCancelClick(object sender, RoutedEventArgs e)
	{
		DialogResult = false;
	}

	/// <summary>
	/// Binds to the group owner property on the edited object, with the group value given to the
	/// converter as its parameter.
	/// </summary>
	private void BindEnabledToGroup(FrameworkElement control, string groupOwner, object value)
	{
		var binding = new Binding(groupOwner);

		binding.Converter = new EnabledConverter();
		binding.ConverterParameter = value;
		control.SetBinding(IsEnabledProperty, binding);
	}

	/// <summary>
	/// Inserts a space before an upper-case letter that follows a character that is neither a space
	/// nor upper case. When adjustUpperCaseAfterSpace is set, it also splits an acronym from the
	/// next word: "HTTPServer" gives "HTTP Server", since 'S' follows upper 'P' and precedes lower
	/// 'e'. Null or blank input gives an empty string.
	/// </summary>
	private string SplitWords(string text, bool adjustUpperCaseAfterSpace)
	{
		if (string.IsNullOrWhiteSpace(text))
		{
			return string.Empty;
		}

		var newText = new StringBuilder(text.Length * 2);

		newText.Append(text[0]);

		for (var i = 1; i < text.Length; i++)
		{
			if (char.IsUpper(text[i]))
			{
				if ((text[i - 1] != ' ' && !char.IsUpper(text[i - 1])) ||
					(adjustUpperCaseAfterSpace && char.IsUpper(text[i - 1]) &&
					 i < text.Length - 1 && !char.IsUpper(text[i + 1])))
				{
					newText.Append(' ');
				}
			}

			newText.Append(text[i]);
		}

		return newText.ToString();
	}

	/// <summary>
	/// Value type holding one form entry; its members are set only by the constructor, and a
	/// default instance has all members null.
	/// </summary>
	private struct EditorField
	{
		private string name;
		private Control control;
		private TextBlock label;
		private string[] dependencies;
		private PropertyInfo property;

		public EditorField(string name, Control control, TextBlock label, string[] dependencies, PropertyInfo property)
			: this()
		{
			SetName(name);
			SetControl(control);
			SetLabel(label);
			SetDependencies(dependencies);
			SetProperty(property);
		}

		internal string GetName()
		{
			return name;
		}

		private void SetName(string value)
		{
			name = value;
		}

		internal Control GetControl()
		{
			return control;
		}

		private void SetControl(Control value)
		{
			control = value;
		}

		internal TextBlock GetLabel2()
		{
			return label;
		}

		private void SetLabel(TextBlock value)
		{
			label = value;
		}

		internal string[] GetDependencies2()
		{
			return dependencies;
		}

		private void SetDependencies(string[] value)
		{
			dependencies = value;
		}

		internal PropertyInfo GetProperty()
		{
			return property;
		}

		private void SetProperty(PropertyInfo value)
		{
			property = value;
		}
	}
}
