using System.Collections.ObjectModel;

namespace AlveMex.Controls
{
    /// <summary>
    /// Raises CollectionChanged on each add, remove or reset of triggers.
    /// </summary>
    public class TriggersCollection : ObservableCollection<TriggerBase>
    {
        public TriggersCollection()
        {
        }
    }

}
