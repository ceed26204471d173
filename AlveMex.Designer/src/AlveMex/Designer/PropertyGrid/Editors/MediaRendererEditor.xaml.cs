/*
 * Editor for MediaBrowser.Renderer that lists the application's media renderers sorted by Name.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Controls;
using DotNetKit.Windows.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;
using System.ComponentModel;

namespace AlveMex.Designer.PropertyGrid.Editors;

/// <summary>
/// Interaction logic for MediaRendererEditor.xaml
/// </summary>
[PropertyEditor(typeof(AlveMex.Controls.MediaBrowser), nameof(AlveMex.Controls.MediaBrowser.Renderer))]
public partial class MediaRendererEditor {
    public MediaRendererEditor() {
        InitializeComponent();
        
        // sort settings
        var collectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(AppViewModel.Current.MediaRenderers);
        // GetDefaultView returns the shared default view of the collection, so this ascending Name
        // sort also applies to anything else bound to that default view.
        collectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        ItemsSource = collectionView;
    }
}
