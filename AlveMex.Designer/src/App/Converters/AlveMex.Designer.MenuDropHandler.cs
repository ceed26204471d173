/*
 * Tells the outline drag-and-drop base which list a drop goes into. Dropping on a navigation item
 * or on a navigation page both target the start page's menu items.
 */
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;

namespace App.Converters {
    public sealed class MenuDropHandler : OutlineDropBase {
        public MenuDropHandler() {
        }

        public override System.Collections.IList GetNavigationItemsForDrop(ICSharpCode.WpfDesign.Designer.OutlineView.DragTreeViewItem item) {
            if (item.DataContext is AlveMex.Data.NavigationItem) {
                return AlveMex.AppViewModel.Current.StartPage.MenuItems;
            }
            // Returns null for any other data context, including a null one, because the is test
            // fails on null.
            return null;
        }

        public override System.Collections.IList GetPageItemsForDrop(ICSharpCode.WpfDesign.Designer.OutlineView.DragTreeViewItem item) {
            if (item.DataContext is AlveMex.Data.NavigationPage) {
                return AlveMex.AppViewModel.Current.StartPage.MenuItems;
            }
            return null;
        }
    }
}
