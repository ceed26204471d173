/*
 * Provides a combo box editor for four page flags (app bar, status bar and navigation bar
 * visibility, and safe area), styled like the application's other combo boxes.
 */
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;
using AlveMex;
using AlveMex.Data;
using ComboBox = System.Windows.Controls.ComboBox;

namespace App.Converters {
    [PropertyEditor(typeof(PageControlBase),(nameof(PageControlBase.IsAppBarVisible)))]
    [PropertyEditor(typeof(PageControlBase),(nameof(PageControlBase.IsStatusBarVisible)))]
    [PropertyEditor(typeof(PageControlBase),(nameof(PageControlBase.IsNavigationBarVisible)))]
    [PropertyEditor(typeof(PageControlBase),(nameof(PageControlBase.IsSafeAreaEnabled)))]
    public sealed partial class VisibilityComboBox {
        public VisibilityComboBox()
        {
            // Referencing the ComboBox style resource gives this control the default ComboBox look
            // and follows any later change to that resource.
            SetResourceReference(StyleProperty, typeof(ComboBox));
            InitializeComponent();
        }
    }
}
