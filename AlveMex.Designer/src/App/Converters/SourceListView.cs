using System.Windows.Controls;
using AlveMex.Data;

namespace App.Converters
{
    /// <summary>
    /// Lists device sources by Name; one is chosen.
    /// </summary>
    public class SourceListView : ListView
    {
        public SourceListView()
        {
            SelectionMode = SelectionMode.Single;
            DisplayMemberPath = nameof(BaseDeviceSource.Name);
        }
    }
}
