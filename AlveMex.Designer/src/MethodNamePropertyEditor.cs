/*
 * Combo box editor for a MethodAction's Method, whose choices depend on what the action targets.
 * On each focus it reads the MethodAction behind the grid node. A TargetName equal to one string
 * table entry yields a fixed list of 17 names. Otherwise the name is looked up in the root design
 * item's name scope, and the found element's type picks the list. The list is sorted and set as
 * the items source, and it is empty whenever a step finds nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using App.Converters;
using AlveMex.Controls;
using ICSharpCode.WpfDesign.Designer.Xaml;
using ICSharpCode.WpfDesign.PropertyGrid;
using ICSharpCode.WpfDesign.XamlDom;
using MediaElement = AlveMex.Controls.MediaElement;
using WebBrowser = AlveMex.Controls.WebBrowser;

[PropertyEditor(typeof(MethodAction), "Method")]
public sealed class MethodNamePropertyEditor : ComboBoxBase
{
    public MethodNamePropertyEditor()
    {
        // Text is bound two-way and updates on every change, so a typed name is accepted as well
        // as a picked one.
        this.SetBinding(ComboBox.TextProperty, new Binding(StringTable.Get(1892158035)) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        this.GotFocus += OnGotFocus;
    }

    private void OnGotFocus(object sender, RoutedEventArgs e)
    {
        List<string> list = new List<string>();
        // The node's first property's design item gives the component being edited. A null
        // anywhere in the chain, or an empty TargetName, leaves the list empty.
        var selectedItem = (this.DataContext as PropertyNode)?.FirstProperty?.DesignItem?.Component as MethodAction;

        if (selectedItem is object && !string.IsNullOrEmpty(selectedItem.TargetName))
        {
            // This target name skips the name scope lookup and gets the fixed list below.
            if (selectedItem.TargetName == StringTable.Get(1892167709))
            {
                list.Add(StringTable.Get(1892167614));
                list.Add(StringTable.Get(1892166694));
                list.Add(StringTable.Get(1892167013));
                list.Add(StringTable.Get(1892166965));
                list.Add(StringTable.Get(1892167119));

                list.Add(StringTable.Get(1892164245));
                list.Add(StringTable.Get(1892164373));
                list.Add(StringTable.Get(1892167915));

                list.Add(StringTable.Get(1892164504));
                list.Add(StringTable.Get(1892163667));
                list.Add(StringTable.Get(1892167045));
                list.Add(StringTable.Get(1892164142));
                list.Add(StringTable.Get(1892164342));

                list.Add(StringTable.Get(1892163614));
                list.Add(StringTable.Get(1892163758));
                list.Add(StringTable.Get(1892163929));
                list.Add(StringTable.Get(1892165171));
            }
            else
            {
                // The name is resolved in the name scope of the current design surface's root
                // XamlObject, so only elements named in that document are found.
                var root = DesignerHost.GetDesignSurface()?.DesignContext?.RootItem as XamlDesignItem;
                var item = root?.XamlObject;

                if (item is object) 
                {
                    var ns = NameScopeHelper.GetNameScopeFromObject(item) as NameScope;
                    if (ns is object)
                    {
                        var obj = ns.FindName(selectedItem.TargetName);
                        if (obj is object)
                        {
                            // Types are compared exactly, so a subclass of a listed control gets
                            // an empty list. List sizes: MediaElement 4, MediaBrowser 5,
                            // WebBrowser 3, Tile 1.
                            var type = obj.GetType();

                            if (type == typeof(MediaElement))
                            {
                                list.Add(StringTable.Get(1892165733));
                                list.Add(StringTable.Get(1892160488));
                                list.Add(StringTable.Get(1892163614));
                                list.Add(StringTable.Get(1892156862));
                            }
                            else if (type == typeof(MediaBrowser))
                            {
                                list.Add(StringTable.Get(1892167922));
                                list.Add(StringTable.Get(1892167877));
                                list.Add(StringTable.Get(1892167888));
                                list.Add(StringTable.Get(1892167840));
                                list.Add(StringTable.Get(1892167819));
                            }
                            else if (type == typeof(WebBrowser))
                            {
                                list.Add(StringTable.Get(1892167877));
                                list.Add(StringTable.Get(1892167888));
                                list.Add(StringTable.Get(1892163614));
                            }
                            else if (type == typeof(Tile))
                            {
                                list.Add(StringTable.Get(1892167812));
                            }
                        }
                    }
                }
            }
        }

        // Sorted with the default string comparer, so the shown order does not follow the order of
        // the Add calls.
        list.Sort();
        this.ItemsSource = list;
    }
}
