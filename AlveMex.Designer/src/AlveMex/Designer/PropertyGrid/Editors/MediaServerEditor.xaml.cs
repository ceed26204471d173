/*
 * Editor for MediaBrowser.Server whose list of server names is rebuilt each time it gains focus.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using DotNetKit.Windows.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;
using System.ComponentModel;

namespace AlveMex.Designer.PropertyGrid.Editors;

/// <summary>
/// Interaction logic for MediaServerEditor.xaml
/// </summary>
[PropertyEditor(typeof(AlveMex.Controls.MediaBrowser), nameof(AlveMex.Controls.MediaBrowser.Server))]
public partial class MediaServerEditor {
    public MediaServerEditor() {
        InitializeComponent();
        base.GotFocus += MediaServerEditor_GotFocus;
    }

    private void MediaServerEditor_GotFocus(object sender, RoutedEventArgs e) {
        // The array is cloned, so the box shows a shallow copy that later changes to the source
        // array don't reach.
        ItemsSource = (string[])AppViewModel.Current.MediaServers.Clone();
    }
}
