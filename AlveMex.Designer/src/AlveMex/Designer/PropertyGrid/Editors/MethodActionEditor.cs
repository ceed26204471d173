/*
 * Auto-complete editor for MethodAction.Method that suggests method names suited to the action's
 * target. Its text is bound two-way to Value and updated on every keystroke, so names outside the
 * list can still be typed. On every focus the list is rebuilt. A target named App gets a fixed set
 * of application-level methods. Other targets are looked up by name in the root name scope of the
 * design surface, and the exact type of the element found picks the set. The list is sorted before
 * it is shown.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Controls;
using DotNetKit.Windows.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;
using System.ComponentModel;
using AlveMex.Controls;
using MethodAction = AlveMex.Data.MethodAction;
using ICSharpCode.WpfDesign.XamlDom;
using ICSharpCode.WpfDesign.Designer.Xaml;
using System.Collections.Generic;

namespace AlveMex.Designer.PropertyGrid.Editors;

[PropertyEditor(typeof(MethodAction), nameof(MethodAction.Method))]
public class MethodActionEditor : AutoCompleteComboBox {
    public MethodActionEditor() {
        SetBinding(TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        GotFocus += OnGotFocus;
    }

    private void OnGotFocus(object sender, RoutedEventArgs e) {
        var methodNames = new List<string>();
        // The MethodAction is reached through the property node's first property and its design
        // item; if any link is null, or the target name is empty, the list stays empty.
        var methodAction = (DataContext as ICSharpCode.WpfDesign.PropertyGrid.PropertyNode)?.FirstProperty?.DesignItem?.Component as AlveMex.Data.MethodAction;
        if (methodAction != null && !string.IsNullOrEmpty(methodAction.TargetName)) {
            if (methodAction.TargetName == "App") {
                methodNames.Add("CloseDeviceDetails");
                methodNames.Add("ClosePage");
                methodNames.Add("GoToGroup");
                methodNames.Add("GoToPage");
                methodNames.Add("GoToSettings");
                methodNames.Add("OpenAlexa");
                methodNames.Add("OpenDeviceDetails");
                methodNames.Add("OpenNavigationPane");
                methodNames.Add("OpenPage");
                methodNames.Add("OpenUri");
                methodNames.Add("PopPage");
                methodNames.Add("PopToRoot");
                methodNames.Add("PushPage");
                methodNames.Add("Refresh");
                methodNames.Add("RefreshDevice");
                methodNames.Add("Reload");
                methodNames.Add("ShowToast");
            }
            else {
                // Names are resolved in the name scope of the root XAML object being designed;
                // with no design surface, root item or name scope, no names are added.
                var rootXamlObject = (XamlDesignService.GetDesignSurface()?.DesignContext?.RootItem as XamlDesignItem)?.XamlObject;
                if (rootXamlObject != null &&
                    NameScopeHelper.GetNameScopeFromObject(rootXamlObject) is NameScope nameScope) {
                    var targetObject = nameScope.FindName(methodAction.TargetName);
                    if (targetObject != null) {
                        var targetType = targetObject.GetType();
                        // Types are compared exactly, so a subclass of one of these controls, or
                        // any other type, gets no suggestions.
                        if (targetType == typeof(AlveMex.Controls.MediaElement)) {
                            methodNames.Add("Pause");
                            methodNames.Add("Play");
                            methodNames.Add("Refresh");
                            methodNames.Add("Stop");
                        }
                        else if (targetType == typeof(AlveMex.Controls.MediaBrowser)) {
                            methodNames.Add("ClearSelection");
                            methodNames.Add("GoBack");
                            methodNames.Add("GoForward");
                            methodNames.Add("GoToNowPlaying");
                            methodNames.Add("GoToRoot");
                        }
                        else if (targetType == typeof(AlveMex.Controls.WebBrowser)) {
                            methodNames.Add("GoBack");
                            methodNames.Add("GoForward");
                            methodNames.Add("Refresh");
                        }
                        else if (targetType == typeof(AlveMex.Controls.Tile)) {
                            methodNames.Add("OpenDetails");
                        }
                    }
                }
            }
        }
        // List.Sort uses the default culture-aware string comparer; the MediaBrowser set, for
        // example, comes out as ClearSelection, GoBack, GoForward, GoToNowPlaying, GoToRoot.
        methodNames.Sort();

        // A new list is assigned each time, so the suggestions follow the current target name.
        ItemsSource = methodNames;
    }
}
