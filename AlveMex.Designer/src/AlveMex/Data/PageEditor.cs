/*
 * Holds two editors built on the base editor. One creates a page: the user enters a file name and
 * picks a page type, and PrepareSave rejects an empty or duplicate name before handing over to the
 * base class. The other names a page folder and only checks that name against its sibling folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Data
{
    class PageEditor : DefaultEditor
    {
        private bool _includeTile;
        public override string Title => "Page";
        private NewPage _newPage;
        private IEnumerable<string> _currentPages;
        private CollectionForEditor _pageTypes = new CollectionForEditor();

        public PageEditor(NewPage newPage, IEnumerable<string> currentPages, bool includeTile) : base(newPage)
        {
            _newPage = newPage;
            _currentPages = currentPages;
            _includeTile = includeTile;

            // Tile is offered as a page type only when includeTile is true; otherwise the choices
            // are TabbedPage and ContentPage.
            _pageTypes.AddRange((_includeTile ? new[] { NewPageType.TabbedPage, NewPageType.ContentPage, NewPageType.Tile } : new[] { NewPageType.TabbedPage, NewPageType.ContentPage }).Select(x => new CollectionForEditorItem(x, x.ToString(), null)));
        }

        /// <summary>
        /// Each choice carries the NewPageType value itself, with its enum name as the label, so
        /// the Type property receives the enum, not text.
        /// </summary>
        public override CollectionForEditor? GetItemsSource(string propertyName)
        {
            if (propertyName == "Type")
                return _pageTypes;
            return null;
        }

        public override Task PrepareSave(CancellationToken cancellationToken)
        {
            // A blank or whitespace-only name is cleared to an empty string before the exception,
            // so the field shows empty instead of spaces. This check runs first, so a blank name
            // is never looked up among the existing pages.
            if (string.IsNullOrWhiteSpace(_newPage.FileName))
            {
                _newPage.FileName = string.Empty;
                throw new Exception("Please enter a name!");
            }

            // Exact, case-sensitive match against the existing file names: with "Home" present,
            // "Home" is refused and "home" passes.
            if (_currentPages.Contains(_newPage.FileName))
            {
                throw new Exception(string.Format("The file '{0}' already exists.  Please enter a new name.", _newPage.FileName));
            }

            return base.PrepareSave(cancellationToken);
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            if (propertyName == "FileName" || propertyName == "Type")
                return true;
            return false;
        }
    }

    class PageFolderEditor : DefaultEditor
    {
        public override string Title => "Folder";

        private IEnumerable<string> _currentFoldersAtSameLevel;

        public PageFolderEditor(PageFolder folder, IEnumerable<string> currentFoldersAtSameLevel) : base(folder)
        {
            _currentFoldersAtSameLevel = currentFoldersAtSameLevel;
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            if (propertyName == "Name")
                return true;
            return false;
        }

        /// <summary>
        /// Only folders at the same level are compared, so the same name may repeat under different
        /// parents.
        /// </summary>
        public override bool ValidateName(string name)
        {
            return !_currentFoldersAtSameLevel.Contains(name);
        }
    }
}
