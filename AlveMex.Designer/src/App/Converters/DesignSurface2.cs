/*
 * Sorts a designer property grid's properties into fixed categories by property name, and hides
 * every property whose name has no category. A static map drives this. It is built lazily and maps
 * names, fetched from the string table by id, to FilterResult keys. MapNameToCategoryKey reads the
 * map, GetCategory turns a key into one of the category instances the constructor registers, and
 * FilterProperty shows a browsable property only when GetCategory finds a category for it.
 * GetElementProperties uses the same map to list the categorized properties of a named object in
 * the design name scope. A context menu and the help button act on the tree and on the selected
 * item's type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Windows.Controls;
using ICSharpCode.WpfDesign.Designer.Services;
using ICSharpCode.WpfDesign.Designer.PropertyGrid;
using ICSharpCode.WpfDesign.Designer.Xaml;
using ICSharpCode.WpfDesign.PropertyGrid;
using System.Windows;
using System.Windows.Markup;
using System.Collections;
using App.Converters;
using AlveMex.Designer.Extensions;


namespace AlveMex.Designer.PropertyGrid
{
    /// <summary>
    /// Each grid gets its own category instances; only the name-to-key map is shared by all grids
    /// through a static field.
    /// </summary>
    public sealed class XamlPropertyGrid : ICSharpCode.WpfDesign.Designer.PropertyGrid.PropertyGridView
    {
        /// <summary>
        /// Each title comes from the string table; the text, brush, effect and color titles use ids
        /// that also appear as names in the map under their own category.
        /// </summary>
        private ICSharpCode.WpfDesign.PropertyGrid.Category behavior_cat = new Category(StringTable.GetString(1892174232));
        private ICSharpCode.WpfDesign.PropertyGrid.Category layout_cat = new Category(StringTable.GetString(1892175467));
        private ICSharpCode.WpfDesign.PropertyGrid.Category text_cat = new Category(StringTable.GetString(1892159690));
        private ICSharpCode.WpfDesign.PropertyGrid.Category brush_cat = new Category(StringTable.GetString(1892156833));
        private ICSharpCode.WpfDesign.PropertyGrid.Category effect_cat = new Category(StringTable.GetString(1892175482));
        private ICSharpCode.WpfDesign.PropertyGrid.Category image_cat = new Category(StringTable.GetString(1892175478));
        private ICSharpCode.WpfDesign.PropertyGrid.Category textbox_cat = new Category(StringTable.GetString(1892175425));
        private ICSharpCode.WpfDesign.PropertyGrid.Category listbox_cat = new Category(StringTable.GetString(1892175445));
        private ICSharpCode.WpfDesign.PropertyGrid.Category general_cat = new Category(StringTable.GetString(1892175396));
        private ICSharpCode.WpfDesign.PropertyGrid.Category toggle_cat = new Category(StringTable.GetString(1892175415));
        private ICSharpCode.WpfDesign.PropertyGrid.Category color_cat = new Category(StringTable.GetString(1892169239));

        /// <summary>
        /// Null until the first call to GetCategoryKeyMap, which builds it once; every instance
        /// then reuses it.
        /// </summary>
        private static Dictionary<string, FilterResult> categoryKeyMap;

        public XamlPropertyGrid()
        {
            this.behavior_cat.IsExpanded = true;
            this.layout_cat.IsExpanded = true;
            this.text_cat.IsExpanded = true;
            this.brush_cat.IsExpanded = true;
            this.effect_cat.IsExpanded = true;
            // The list box category is the only one that starts collapsed.
            this.listbox_cat.IsExpanded = false;
            this.general_cat.IsExpanded = true;
            this.textbox_cat.IsExpanded = true;
            this.toggle_cat.IsExpanded = true;
            this.color_cat.IsExpanded = true;
            this.image_cat.IsExpanded = true;

            this.InitContextMenu();


            this.HelpButtonClicked += OnHelpButtonClicked;

            // The order of these Add calls is the order of the Categories collection.
            this.GetPropertyGrid().Categories.Add(this.behavior_cat);
            this.GetPropertyGrid().Categories.Add(this.image_cat);
            this.GetPropertyGrid().Categories.Add(this.layout_cat);
            this.GetPropertyGrid().Categories.Add(this.brush_cat);
            this.GetPropertyGrid().Categories.Add(this.effect_cat);
            this.GetPropertyGrid().Categories.Add(this.text_cat);
            this.GetPropertyGrid().Categories.Add(this.general_cat);
            this.GetPropertyGrid().Categories.Add(this.textbox_cat);
            this.GetPropertyGrid().Categories.Add(this.toggle_cat);
            this.GetPropertyGrid().Categories.Add(this.listbox_cat);
            this.GetPropertyGrid().Categories.Add(this.color_cat);

            // These hooks are set only after all categories are added, so any category GetCategory
            // can return is already in the collection.
            this.GetPropertyGrid().GetCustomCategory = this.GetCategory;
            this.GetPropertyGrid().CustomFilter = this.FilterProperty;
        }

        /// <summary>表示中のPropertyGrid.</summary>
        public ICSharpCode.WpfDesign.Designer.PropertyGrid.PropertyGrid GetPropertyGrid()
        {
            return (ICSharpCode.WpfDesign.Designer.PropertyGrid.PropertyGrid)base.PropertyGrid;
        }

        /// <summary>PropertyGridフィルタ処理実装.</summary>
        public bool FilterProperty(MemberDescriptor descriptor)
        {
            // Both checks must pass: a browsable property whose name maps to no or event_handler
            // gets null from GetCategory and is hidden, and so is any non-browsable one.
            if (descriptor.IsBrowsable)
                if (this.GetCategory(descriptor.Name) != null)
                    return true;
            
            return false;
        }

        /// <summary>PropertyGrid カテゴリ振り分け.</summary>
        public Category GetCategory(string name)
        {

            // The no and event_handler keys fall to the default branch, so null is returned for
            // unknown names, null names and event handler names.
            switch (MapNameToCategoryKey(name))
            {
                case FilterResult.layout:
                    return this.layout_cat;
                case FilterResult.general:
                    return this.general_cat;
                case FilterResult.behavior:
                    return this.behavior_cat;
                case FilterResult.brush:
                    return this.brush_cat;
                case FilterResult.effect:
                    return this.effect_cat;
                case FilterResult.toggle:
                    return this.toggle_cat;
                case FilterResult.textbox:
                    return this.textbox_cat;
                case FilterResult.image:
                    return this.image_cat;
                case FilterResult.text:
                    return this.text_cat;
                case FilterResult.color:
                    return this.color_cat;
                case FilterResult.listbox:
                    return this.listbox_cat;
                default:
                    break;
            }
            return null;
        }

        /// <summary>Help表示.</summary>
        void OnHelpButtonClicked(object sender, EventArgs e)
        {
            // Opens documentation for the component type of the grid's single selected item.
            LinkOpener.OpenTypeDocumentation(this.GetPropertyGrid().SingleItem.ComponentType);
        }

        // 右クリックでコンテキストメニュー表示
        #region ContextMenu

        /// <summary>コンテキストメニュー初期化.</summary>
        void InitContextMenu()
        {
            // The menu has two items, collapse then expand, and both headers are string-table
            // entries.
            ContextMenu contextMenu = new ContextMenu();
            MenuItem collapse = new MenuItem();
            collapse.Header = StringTable.GetString(1892175362);
            collapse.Click += this.OnCollapse;
            MenuItem expand = new MenuItem();
            expand.Header = StringTable.GetString(1892175383);
            expand.Click += this.OnExpand;
            contextMenu.Items.Add(collapse);
            contextMenu.Items.Add(expand);
            this.ContextMenu = contextMenu;
        }

        void Collapse()
        {
            // Walks only two levels, the grid's top-level items and their direct children;
            // CollapseAll is applied to each second-level container and never to a top-level one.
            foreach (var TreeViewItem_item in Items)
            {
                // ContainerFromItem yields null for an item with no generated TreeViewItem, and
                // such an item is skipped together with its children.
                var container = ItemContainerGenerator.ContainerFromItem(TreeViewItem_item) as TreeViewItem;

                if (container != null)
                {
                    foreach (var SubTreeViewItem_item in container.Items)
                    {
                        var SubContainer = container.ItemContainerGenerator.ContainerFromItem(SubTreeViewItem_item) as TreeViewItem;

                        if (SubContainer != null)
                        {
                            TreeViewExtensions.CollapseAll(SubContainer);
                        }
                    }
                }
            }
        }

        /// <summary>折りたたみ.</summary>
        void OnCollapse(object sender, RoutedEventArgs e)
        {
            this.Collapse();
        }
        /// <summary>全展開.</summary>
        void OnExpand(object sender, RoutedEventArgs e)
        {
            // Unlike Collapse, expansion starts at the view itself, so the top-level items are
            // included.
            TreeViewExtensions.ExpandAll(this, true);
        }
        #endregion

        /// <summary>指定名のオブジェクトが持つ、カテゴリ分類されたプロパティ名を返す.</summary>
        public static IEnumerable<string> GetElementProperties(string xaml_object_name)
        {
            var list = new List<string>();
            // An empty list is returned when the designer has no name scope or when nothing in it
            // has the given name.
            NameScope ns = XamlDesignService.GetNameScope();
            if (ns != null)
            {
                object obj = ns.FindName(xaml_object_name);
                if (obj != null)
                {

                    // Reflects over the public properties of the object's runtime type, not of its
                    // declared type.
                    foreach (var propertyInfo in obj.GetType().GetProperties())
                    {
                        // This id is also the only key mapped to color, so the color property is
                        // never listed even though it has a category.
                        if (propertyInfo.Name == StringTable.GetString(1892169239))
                            continue;
                        // Names mapped to no, which includes any name absent from the map, and
                        // names mapped to event_handler are skipped; every other key is kept.
                        switch (XamlPropertyGrid.MapNameToCategoryKey(propertyInfo.Name))
                        {
                            case FilterResult.no:
                                continue;
                            case FilterResult.event_handler:
                                continue;
                        }
                     
                        list.Add(propertyInfo.Name);
                    }
                }
            }
            return list;
        }

        /// <summary>プロパティを分類するために用いるカテゴリのインデックス.</summary>
        public static FilterResult MapNameToCategoryKey(string name)
        {
            FilterResult key;
            // A null name would make TryGetValue throw, so it is checked first and treated like an
            // unknown name.
            if (name != null && GetCategoryKeyMap().TryGetValue(name, out key))
                return key;
            return FilterResult.no;
        }

        /// <summary>プロパティ名とカテゴリの対応表.</summary>
        private static Dictionary<string, FilterResult> GetCategoryKeyMap()
        {
            // After the first build the cached dictionary is returned unchanged.
            if (categoryKeyMap != null)
                return categoryKeyMap;

            var map = new Dictionary<string, FilterResult>();
            // AddCategoryKeys writes through the indexer, so a name that appears in two calls
            // keeps the key of the later call. General is filled in two separate calls, and both
            // sets of names map to general.
            AddCategoryKeys(map, FilterResult.color, 1892169239);
            AddCategoryKeys(map, FilterResult.layout,
                1892175590, 1892175605, 1892175556, 1892175575, 1892175532, 1892175551,
                1892175490, 1892175509, 1892175728, 1892175699, 1892175653, 1892175626);
            AddCategoryKeys(map, FilterResult.general,
                1892175644, 1892175842, 1892175818, 1892175837, 1892175793, 1892158601,
                1892174121, 1892159058, 1892159012, 1892158979, 1892159214, 1892175767,
                1892174950, 1892174961, 1892167977, 1892174912);
            AddCategoryKeys(map, FilterResult.image, 1892174935);
            AddCategoryKeys(map, FilterResult.effect, 1892175482, 1892174886);
            AddCategoryKeys(map, FilterResult.textbox,
                1892174896, 1892174860, 1892174876, 1892175078, 1892175054, 1892175068,
                1892175011, 1892175027, 1892174989, 1892175004, 1892175212);
            AddCategoryKeys(map, FilterResult.event_handler, 1892175219, 1892175171);
            AddCategoryKeys(map, FilterResult.brush,
                1892156833, 1892175184, 1892175142, 1892175159, 1892175108);
            AddCategoryKeys(map, FilterResult.text,
                1892175341, 1892175358, 1892162930, 1892175310, 1892175325, 1892175265,
                1892175286, 1892175259, 1892159690);
            AddCategoryKeys(map, FilterResult.listbox, 1892173973, 1892174413, 1892174192, 1892174169);
            AddCategoryKeys(map, FilterResult.general,
                1892172397, 1892172409, 1892172404, 1892172358, 1892172373, 1892172326,
                1892172297, 1892172293, 1892172523, 1892172542, 1892172481, 1892172457,
                1892169898, 1892158111, 1892172475, 1892162613, 1892162619, 1892169905,
                1892159714, 1892172468, 1892172445, 1892172641, 1892172671, 1892169915,
                1892158035, 1892162567, 1892172661, 1892172587, 1892172580, 1892174429,
                1892162525, 1892158635, 1892158653, 1892172596, 1892172545, 1892172563,
                1892172771, 1892160157, 1892160179, 1892172785, 1892172767, 1892172717,
                1892172683, 1892172701);
            AddCategoryKeys(map, FilterResult.behavior, 1892171886, 1892171846, 1892171839, 1892171788);
            AddCategoryKeys(map, FilterResult.toggle,
                1892171794, 1892172003, 1892172016, 1892171974, 1892171944, 1892171966,
                1892173978, 1892173966, 1892171917, 1892172139, 1892174183, 1892172147,
                1892172110, 1892172120, 1892172095);

            // The map is cached only after every AddCategoryKeys call above has run.
            categoryKeyMap = map;
            return map;
        }

        private static void AddCategoryKeys(Dictionary<string, FilterResult> map, FilterResult key, params int[] nameIds)
        {
            // Each id is resolved through the string table at build time; if an id resolves to a
            // string already in the map, that entry is overwritten.
            foreach (int nameId in nameIds)
                map[StringTable.GetString(nameId)] = key;
        }
    }
}
