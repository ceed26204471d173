/*
 * Supplies designer property-grid pieces: a read-only editor for a PageBrowser's Page property
 * whose button opens a binding dialog listing the app's navigation pages, and a scroll viewer that
 * skips wheel scrolling while Control alone is held.
 */
using App.Converters; using AlveMex; using AlveMex.Controls; using ICSharpCode.WpfDesign.PropertyGrid; using System.Windows; using System.Windows.Controls; using System.Windows.Data; using System.Windows.Input;
using ScrollViewer = System.Windows.Controls.ScrollViewer;
using ComboBox = System.Windows.Controls.ComboBox;

/// <summary>
/// The editor value binds two-way through a converter built with this editor.
/// </summary>
[PropertyEditor(typeof(PageBrowser), "Page")]
public sealed class PageBrowserEditor : PropertyEditorBase { public PageBrowserEditor() { IsReadOnly = true; ButtonClick += (a, e) => { new AlveMex.Designer.Dialogs.BindingDialog { ValueControl = new ComboBoxBase { ItemsSource = (string[])AppViewModel.Current.NavigatePages.Clone() }, ValueProperty = ComboBox.TextProperty, Owner = Application.Current.MainWindow, DataContext = this, PropertyNode = DataContext as ICSharpCode.WpfDesign.PropertyGrid.PropertyNode }.ShowDialog(); }; SetBinding(PropertyEditorBase.ValueProperty, new Binding(StringTable.Get(1892158035)) { Mode = BindingMode.TwoWay, Converter = new BindingValueConverter(this) }); } }
/// <summary>
/// The ScrollViewer-keyed style is referenced so this subclass still looks like a plain
/// ScrollViewer.
/// </summary>
public sealed class ControlWheelScrollViewer : ScrollViewer { public ControlWheelScrollViewer() { SetResourceReference(StyleProperty, typeof(ScrollViewer)); } protected override void OnMouseWheel(MouseWheelEventArgs a) { if (Keyboard.Modifiers != ModifierKeys.Control) { base.OnMouseWheel(a); } } }
