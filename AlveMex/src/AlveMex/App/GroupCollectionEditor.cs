/*
 * Backs the editor for a GroupCollection by supplying its title, icon choices, the list of
 * contained groups with add and edit actions, and name validation to the DefaultEditor base.
 * Deleting, saving and adding a group each persist at once through SaveRoomsFileForNormal on the
 * shared Groups.Current data.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen;
using AlveMex.Data;

namespace AlveMex.App
{
    class GroupCollectionEditor : DefaultEditor
    {
        readonly GroupCollection _roomGroup;

        CollectionForEditor _iconCollection = new CollectionForEditor();

        public override string Title
        {
            get
            {
                return "Group Collection";
            }
        }

        public override bool AlertIfChangesOnBack
        {
            get
            {
                return true;
            }
        }

        public GroupCollectionEditor(GroupCollection group) : base(group)
        {
            _roomGroup = group;

            // Icon choices are all FontSymbol names. A current icon that is not one of them is
            // inserted first so it can still be shown and kept.
            var symbols = Enum.GetValues(typeof(FontSymbol)).Cast<FontSymbol>().Select(x => x.ToString()).ToList();

            if (!String.IsNullOrEmpty(group.Icon) && !symbols.Contains(group.Icon))
            {
                symbols.Insert(0, group.Icon);
            }

            foreach (string value in symbols)
            {
                // The symbol name is passed as all three constructor arguments.
                _iconCollection.Add(new CollectionForEditorItem(value, value, value));
            }
        }

        /// <summary>
        /// Removes this collection from the shared list and saves, returning an already completed
        /// task.
        /// </summary>
        public override Task Delete(CancellationToken cancellationToken)
        {
            Groups.Current.Collections.Remove(_roomGroup);
            App.Current.Manager.SaveRoomsFileForNormal();
            return Task.FromResult(0);
        }

        public override Task<bool> Save(CancellationToken cancellationToken)
        {
            App.Current.Manager.SaveRoomsFileForNormal();
            return Task.FromResult(true);
        }

        public async void AddGroup()
        {
            await GroupCollectionEditor.AddGroupToCollection(_roomGroup);
        }

        /// <summary>
        /// Prompts for a display name, and an empty or cancelled answer adds nothing. Any exception
        /// from the prompt or the save is swallowed.
        /// </summary>
        public static async Task AddGroupToCollection(GroupCollection groupCollection)
        {
            try
            {
                string displayName = await App.Current.Manager.DisplayInputAlert("Group Name", "Living room", "OK", "Cancel");

                if (!String.IsNullOrEmpty(displayName))
                {
                    var allGroups = Groups.Current.Collections.SelectMany(x => x.Groups);

                    var newGroup = new Group();

                    // NameGenerator gets the base Group and a predicate that accepts a candidate
                    // only if no group in any collection already has that name, which keeps
                    // internal names unique across all collections.
                    newGroup.Name = NameGenerator.Generate("Group", name => !allGroups.Where(x => x.Name == name).Any());

                    newGroup.DisplayName = displayName;
                    // New groups start with the Lightbulb icon and an empty device list.
                    newGroup.Icon = FontSymbol.Lightbulb.ToString();
                    newGroup.Devices = new ExtendedObservableCollection<GroupDevice>();

                    groupCollection.Groups.Add(newGroup);
                    App.Current.Manager.SaveRoomsFileForNormal();
                }
            }
            catch { }
        }

        public override ListViewParameters GetListViewParameters(string propertyName)
        {
            return new ListViewParameters()
            {
                ItemClicked = (x) => GroupEditor.EditGroup(_roomGroup, x as Group),
                AddItemClicked = (cancellationToken) => AddGroup(),
                NamePath = "DisplayName",
                IconPath = "Icon",
                AddButtonText = "Add a group",
                AddSymbol = FontSymbol.Add
            };
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            return visible;
        }

        public override CollectionForEditor GetItemsSource(string propertyName)
        {
            if (propertyName == "Icon")
            {
                return _iconCollection;
            }
            return null;
        }

        public override bool ValidateName(string name)
        {
            // Rejects a name used by another collection. The collection being edited is excluded,
            // so keeping its own name passes.
            if (Groups.Current.Collections.Where(x => x != _roomGroup).Where(a => a.Name == name).Count() > 0)
            {
                return false;
            }

            return true;
        }
    }
}
