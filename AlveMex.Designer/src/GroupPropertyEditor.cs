/*
 * Registers a read-only property-grid editor for the Group property of DeviceBrowser, where a
 * double-click opens a binding dialog offering the application's group names in a combo box.
 */
#pragma warning disable 1591
using System.Windows;
using System.Windows.Controls;
using App.Converters;
using AlveMex.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;
using ComboBox = System.Windows.Controls.ComboBox;

[PropertyEditor(typeof(DeviceBrowser),"Group")]public sealed class GroupPropertyEditor:PropertyEditorBase {
         public GroupPropertyEditor() {
         IsReadOnly=true;
         MouseDoubleClick+=OnMouseDoubleClick;
         // Value binds two-way to a path taken from the string table, through a converter that is
         // given this editor.
         SetBinding(ValueProperty,new System.Windows.Data.Binding(StringTable.GetString(1892158035)){Mode=System.Windows.Data.BindingMode.TwoWay,Converter=new BindingValueConverter(this)});
         }
         private void OnMouseDoubleClick(object sender,System.Windows.RoutedEventArgs e) {
                  // The dialog is modal, its result is discarded, and PropertyNode is null unless
                  // DataContext is a PropertyNode.
                  new AlveMex.Designer.Dialogs.BindingDialog(){ValueControl=new ComboBoxBase(){ItemsSource=AlveMex.AppViewModel.Current.GetGroupNames()},ValueProperty=ComboBox.TextProperty,Owner=System.Windows.Application.Current.MainWindow,DataContext=this,PropertyNode=DataContext as PropertyNode}.ShowDialog().GetValueOrDefault();
         }
}
#pragma warning restore 1591
