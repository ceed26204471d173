/*
 * Configures the base editor for an item on a page, showing only its title, icon and target page.
 * Each choice list is built once, at construction, from the app view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlveMex.Data
{
    class PageItemEditor : DefaultEditor
    {
        public override string Title => "Object";
        private CollectionForEditor _icons = new CollectionForEditor();
        private CollectionForEditor _pages = new CollectionForEditor();

        public PageItemEditor(object folder) : base(folder)
        {
            _icons.AddRange(AppViewModel.Current.GetAvailableIcons().Select(x => new CollectionForEditorItem(x, x, null)));
            // Appends a New Page entry after the existing navigation pages, so it is always the
            // last choice; each entry's value and label are the same text.
            _pages.AddRange(AppViewModel.Current.NavigatePages.Concat(new[] { "New Page" }).Select(x => new CollectionForEditorItem(x, x, null)));
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            if (propertyName == "Title" || propertyName == "Icon" || propertyName == "Page")
                return true;
            return false;
        }

        public override CollectionForEditor? GetItemsSource(string propertyName)
        {
            switch (propertyName)
            {
                case "Icon":
                    return _icons;
                case "Page":
                    return _pages;
            }
            return null;
        }

        public override bool ValidateName(string name)
        {
            // Not needed.
            return true;
        }
    }
}
