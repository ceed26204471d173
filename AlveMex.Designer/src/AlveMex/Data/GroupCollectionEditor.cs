/*
 * Configures the base editor for a group collection. It shows only the name, display name and
 * icon, offers the available icons as choices, and blocks saving when the display name is empty.
 * Names are checked against a list the caller provides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Data
{
    class GroupCollectionEditor : DefaultEditor
    {
        private IEnumerable<string> _currentNames;
        public override string Title => "Group Collection";
        private CollectionForEditor _icons = new CollectionForEditor();

        public GroupCollectionEditor(GroupCollection folder, IEnumerable<string> currentNames) : base(folder)
        {
            // Overwrites the object's icon with Home each time an editor is created, before any
            // user choice.
            folder.Icon = "Home";
            _currentNames = currentNames;

            _icons.AddRange(AppViewModel.Current.GetAvailableIcons().Select(x => new CollectionForEditorItem(x, x, null)));
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            if (propertyName == "Name" || propertyName == "DisplayName" || propertyName == "Icon")
                return true;
            return false;
        }

        public override CollectionForEditor? GetItemsSource(string propertyName)
        {
            if (propertyName == "Icon")
                return _icons;
            return null;
        }

        public override Task<bool> Save(CancellationToken cancellationToken)
        {
            // Null or empty display names are rejected by throwing before the base save runs; a
            // whitespace-only name still passes.
            if (string.IsNullOrEmpty(((GroupCollection)EditObject).DisplayName))
            {
                throw new Exception("Display Name cannot be empty.");
            }
            return base.Save(cancellationToken);
        }

        /// <summary>
        /// Case-sensitive exact match: "Home" and "home" count as different names.
        /// </summary>
        public override bool ValidateName(string name)
        {
            return !_currentNames.Contains(name);
        }
    }
}
