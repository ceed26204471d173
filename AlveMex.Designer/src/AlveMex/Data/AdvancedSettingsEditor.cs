/*
 * Supplies the property editor for an app's advanced settings, and acts as its own edited object.
 * EditObject returns this instance, so the three dependency properties hold the values being
 * edited. The editor host asks it, by property name, for visibility, labels, editor kinds and
 * choice lists. Most hooks return fixed neutral answers, and Validate, PrepareSave, Save and
 * Delete complete at once without changing anything. The only derived data is the variable choice
 * list, built once from the view model when the editor is constructed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace AlveMex.Data
{
    class AdvancedSettingsEditor : DependencyObject, IEditor
    {
        private AppViewModel _viewModel;

        /// <summary>
        /// Registered with no default metadata, so an unset password reads as null; GetEditorType
        /// routes this property to a password box.
        /// </summary>
        public static readonly DependencyProperty SettingsPasswordProperty = DependencyProperty.Register("SettingsPassword", typeof(string), typeof(AdvancedSettingsEditor));
        public string SettingsPassword {
            get { return (string)GetValue(SettingsPasswordProperty); }
            set { SetValue(SettingsPasswordProperty, value); }
        }

        /// <summary>
        /// Unset, IsLegacy and HideToasts read as false, the default for a bool dependency
        /// property.
        /// </summary>
        public static readonly DependencyProperty IsLegacyProperty = DependencyProperty.Register("IsLegacy", typeof(bool), typeof(AdvancedSettingsEditor));
        public bool IsLegacy {
            get { return (bool)GetValue(IsLegacyProperty); }
            set { SetValue(IsLegacyProperty, value); }
        }

        public static readonly DependencyProperty HideToastsProperty = DependencyProperty.Register("HideToasts", typeof(bool), typeof(AdvancedSettingsEditor));
        public bool HideToasts {
            get { return (bool)GetValue(HideToastsProperty); }
            set { SetValue(HideToastsProperty, value); }
        }

        /// <summary>
        /// One choice list shared by SelectedGroupIndexVariable and SelectedPageVariable;
        /// GetItemsSource hands both properties this same instance.
        /// </summary>
        private CollectionForEditor _variables = new CollectionForEditor();

        public AdvancedSettingsEditor(AppViewModel viewModel)
        {
            _viewModel = viewModel;
            // Prepends an empty entry so either variable can be left unset, and uses each variable
            // name as both value and label. With Variables of "Speed" and "Mode", the list is "",
            // "Speed", "Mode". It is a snapshot, because RefreshChoiceData does not rebuild it.
            _variables.AddRange(Enumerable.Concat(new[] { "" }, _viewModel.Variables).Select(v => new CollectionForEditorItem(v, v, null)));
        }

        public string? GetDescription()
        {
            return null;
        }

        public Task RefreshChoiceData()
        {
            return Task.FromResult(0);
        }

        public CollectionForEditor? GetItemsSource(string propertyName)
        {
            if (propertyName == "SelectedGroupIndexVariable" || propertyName == "SelectedPageVariable")
                return _variables;
            return null;
        }

        public string[]? GetDependencies(string propertyName)
        {
            return null;
        }

        public Task<bool> Validate()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Forces the listed settings visible whatever the caller passed. Any other property gets
        /// the caller's own visibility back unchanged, so unlisted properties are neither forced on
        /// nor hidden here.
        /// </summary>
        public bool IsVisible(string propertyName, bool visible)
        {
            switch (propertyName)
            {
                case "SettingsPassword":
                case "IsLegacy":
                case "HideSettingsPage":
                case "HideToasts":
                case "UseSafeArea":
                case "FontFamily":
                case "VoiceCommandPrefix":
                    return true;
            }
            return visible;
        }

        public object? GetGroupValue(string propertyName)
        {
            return null;
        }

        public string? GetGroupOwner()
        {
            return null;
        }

        public bool PopulateChoicesOnLoad()
        {
            return true;
        }

        /// <summary>
        /// In this single-argument form, SettingsPassword gets a password box and every other name
        /// falls back to EditorType.Default, not to a caller-supplied default.
        /// </summary>
        public EditorType GetEditorType(string propertyName)
        {
            switch (propertyName)
            {
                case "SettingsPassword":
                    return EditorType.PasswordBox;
            }
            return EditorType.Default;
        }

        /// <summary>
        /// Overrides three labels; any other name, including SettingsPassword, keeps the default
        /// label passed in.
        /// </summary>
        public string GetLabel(string propertyName, string defaultLabel)
        {
            switch (propertyName)
            {
                case "UseSafeArea":
                    return "Use Safe Area (iOS)";
                case "IsLegacy":
                    return "Is Legacy";
                case "HideToasts":
                    return "Hide Toasts (All toasts will still display in simulator)";
            }
            return defaultLabel;
        }

        public void Dispose()
        {

        }

        public object EditObject => this;

        public string Title => "Advanced Settings";

        public ListViewParameters GetListViewParameters(string propertyName)
        {
            return null;
        }

        public bool ValidateName(string name)
        {
            return true;
        }

        public bool AlertIfChangesOnBack => false;

        public bool AutoSave => false;

        /// <summary>
        /// This overload maps SettingsPassword to a password editor and returns the caller's
        /// default for every other property.
        /// </summary>
        public EditorType GetEditorType(string propertyName, EditorType defaultEditorType)
        {
            if (propertyName == "SettingsPassword")
                return EditorType.PasswordBox;
            return defaultEditorType;
        }

        public Task Delete(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public Task PrepareSave(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Reports success without storing anything; the edited values remain in this object's
        /// dependency properties.
        /// </summary>
        public Task<bool> Save(CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public void OnAppearing()
        {
            
        }

        public void OnClose(EditorResult result)
        {
            
        }

        public void OnPresented(IEditorPresenter presenter)
        {
            
        }
    }
}
