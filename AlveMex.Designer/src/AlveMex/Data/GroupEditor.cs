/*
 * Configures the base editor for a single group, showing only its name and display name and
 * refusing to save without a display name. A new name is valid only if it is absent from the
 * caller's list of current names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Data
{
    class GroupEditor : DefaultEditor
    {
        private IEnumerable<string> _currentNames;
        public override string Title => "Group";
        private CollectionForEditor _icons = new CollectionForEditor();

        public GroupEditor(Group group, IEnumerable<string> currentNames) : base(group)
        {
            // Forces the icon to Folder whenever this editor is built, replacing any existing
            // value.
            group.Icon = "Folder";
            _currentNames = currentNames;

            _icons.AddRange(AppViewModel.Current.GetAvailableIcons().Select(x => new CollectionForEditorItem(x, x, null)));
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            if (propertyName == "Name" || propertyName == "DisplayName" )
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
            // Throws for a null or empty display name, so base.Save is reached only once one is
            // set; whitespace alone is accepted.
            if (string.IsNullOrEmpty(((Group)EditObject).DisplayName))
            {
                throw new Exception("Display Name cannot be empty.");
            }
            return base.Save(cancellationToken);
        }

        public override bool ValidateName(string name)
        {
            return !_currentNames.Contains(name);
        }
    }
}
