/*
 * Holds a control's triggers in an ObservableCollection, which raises change notifications when
 * items are added or removed.
 */
using System.Collections.ObjectModel;
using TriggerBase = AlveMex.Data.TriggerBase;

namespace AlveMex.Controls
{
    public class TriggersCollection : ObservableCollection<TriggerBase>
    {
        public TriggersCollection()
        {
        }
    }

}
