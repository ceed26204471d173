/*
 * Property editor for the designer's property grid that opens a list editor dialog for a
 * collection property, registered by the attributes for each listed type and property pair. The
 * click handler reads the edited property from the DataContext, creates an empty collection of the
 * property's type when the value is not a list, and hands that list to a modal ListEditorWindow.
 * For PrimaryCommands properties whose type is not a sequence of VariableAction, the dialog
 * instead offers a drop-down of four action types to add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.PropertyGrid;
using AlveMex.Data.X;
using AlveMex.Data;

namespace App.Converters
{
    /// <summary>
    /// A property editor that edits collections in a dialog.
    /// </summary>
    [PropertyEditorAttribute(typeof(NavigationPage), "PrimaryCommands")]
    [PropertyEditorAttribute(typeof(NavigationPage), "SecondaryCommands")]
    [PropertyEditorAttribute(typeof(TabbedPage), "Tabs")]
    [PropertyEditorAttribute(typeof(NavigationPage), "Triggers")]
    [PropertyEditorAttribute(typeof(NavigationPage), "MenuItems")]
    [PropertyEditorAttribute(typeof(GlobalCacheClient), "CodeSets")]
    [PropertyEditorAttribute(typeof(TabbedPage), "SecondaryCommands")]
    [PropertyEditorAttribute(typeof(AlveMex.Data.Plugin), "Settings")]
    [PropertyEditorAttribute(typeof(Scene), "Triggers")]
    [PropertyEditorAttribute(typeof(AlveMex.Data.X.ActionBase), "Conditions")]
    [PropertyEditorAttribute(typeof(TabbedPage), "Triggers")]
    [PropertyEditorAttribute(typeof(Tab), "Triggers")]
    [PropertyEditorAttribute(typeof(TabbedPage), "PrimaryCommands")]
    [PropertyEditorAttribute(typeof(VirtualDeviceVariable), "VariableMappings")]
    [PropertyEditorAttribute(typeof(VirtualDeviceVariable), "Actions")]
    [PropertyEditorAttribute(typeof(Scene), "Actions")]
    [PropertyEditorAttribute(typeof(TcpClient), "StatusRequests")]
    [PropertyEditorAttribute(typeof(PluginVariable), "Settings")]
    [PropertyEditorAttribute(typeof(HttpClient), "Headers")]

    public sealed partial class CollectionEditorWindow : PropertyEditorBase
    {
        /// <summary>
        /// Loads the button layout from the partial class's XAML, which wires up the click handler
        /// below.
        /// </summary>
        public CollectionEditorWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs when the edit button is clicked; the DataContext is expected to be the property
        /// grid's PropertyEditorControl for the property being edited.
        /// </summary>
        void btnEditCollection_Click(object sender, RoutedEventArgs e)
        {
            PropertyEditorControl vc = this.DataContext as PropertyEditorControl;

            IList actions = vc.Value as IList;

            //instantiate a new list if nothing was found
            if (actions == null && vc != null)
            {
                // Needs a concrete type with a public parameterless constructor; if the created
                // object is not an IList, actions stays null and the error message below is shown.
                actions = Activator.CreateInstance(vc.PropertyType) as IList;
                // Storing the new instance back means the property holds the same list object the
                // dialog receives.
                vc.Value = actions;
            }

            if (actions != null)
            {
                ListEditorWindow dace = new ListEditorWindow();

                // A PrimaryCommands property typed as a list of VariableAction skips this block
                // and keeps the dialog's default add button.
                if (vc.PropertyName == "PrimaryCommands" && !typeof(IEnumerable<VariableAction>).IsAssignableFrom(vc.PropertyType))
                {
                    dace.UseDropDownAddItemButton = true;
                    dace.AvailableActionTypes = new Dictionary<string, Type>();
                    dace.AvailableActionTypes.Add("Set Variable", typeof(AlveMex.Data.X.DataAction));
                    dace.AvailableActionTypes.Add("Delay", typeof(AlveMex.Data.X.DelayAction));
                    dace.AvailableActionTypes.Add("Toggle Tab", typeof(AlveMex.Data.X.MethodAction));
                    dace.AvailableActionTypes.Add("Script", typeof(AlveMex.Data.X.ScriptAction));
                }

                dace.Actions = actions;


                // Blocks until the dialog closes; its result is not checked.
                dace.ShowDialog();

            }
            else
            {
                MessageBox.Show("Failed to create and edit a collection of actions", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }

}
