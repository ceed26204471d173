/*
 * Links a variable name to its current variable object, tracks subscriber ids and holds the
 * listener delegate that RaiseEvent calls. HasSubscribers is true when this reference has its own
 * ids or any reference added through AddIndirectReference reports subscribers, checked
 * recursively. Separate locks guard the subscriber list and the listener delegate.
 */
namespace AlveMex.Communication
{
    using System.Collections.Generic;

    internal class VariableReference
    {
        private readonly object _listenerLock = new object();
        private readonly object _subscribersLock = new object();
        private readonly List<long> _subscribers = new List<long>();
        private readonly List<VariableReference> _indirectReferences = new List<VariableReference>();

        public string VariableName { get; }
        public BaseDeviceVariable Variable { get; private set; }

        public System.Delegate VariableChangedHandlerd { get; private set; }

        public bool HasSubscribers
        {
            get
            {
                if (_subscribers.Count > 0)
                {
                    return true;
                }
                foreach (var variableReference  in _indirectReferences)
                {
                    if (variableReference.HasSubscribers)
                        return true;
                }

                return false;
            }
        }

        public VariableReference(string variableName)
        {
            VariableName = variableName;
        }

        public void AddIndirectReference(VariableReference variableReference)
        {
            if (!_indirectReferences.Contains(variableReference))
            {
                _indirectReferences.Add(variableReference);
            }
        }


        /// <summary>
        /// Ids are kept unique, so one Unsubscribe clears an id even after repeated Subscribe
        /// calls.
        /// </summary>
        public void Subscribe(long id)
        {
            lock (_subscribersLock)
            {
                if (!_subscribers.Contains(id))
                    _subscribers.Add(id);
            }
        }

        public void Unsubscribe(long id)
        {
            lock (_subscribersLock)
            {
                if (_subscribers.Contains(id))
                    _subscribers.Remove(id);
            }
        }

        public void UpdateVariable(BaseDeviceVariable variable)
        {
            // The old variable's back-link is cleared before switching, so only the current
            // variable points to this reference; passing null detaches it.
            if (Variable != null)
                Variable.VariableReference = null;
            Variable = variable;
            if (Variable != null)
                Variable.VariableReference = this;
        }

        public void AddVariableChangedListener(VariableChangedEventHandler handler)
        {
            lock (_listenerLock)
            {
                // Combine and Remove return new delegates, so swapping under the lock keeps
                // concurrent adds and removes from losing each other.
                VariableChangedHandlerd = (VariableChangedEventHandler)System.Delegate.Combine(VariableChangedHandlerd, handler);
            }
        }

        public void RemoveVariableChangedListener(VariableChangedEventHandler handler)
        {
            lock (_listenerLock)
            {
                VariableChangedHandlerd = (VariableChangedEventHandler)System.Delegate.Remove(VariableChangedHandlerd, handler);
            }
        }

        /// <summary>
        /// The delegate is read once, so a listener removed during the call still runs this time,
        /// and nothing happens when no listener is attached.
        /// </summary>
        internal void RaiseEvent(BaseDeviceVariable variable, VariableChangedArgs args)
        {
            ((VariableChangedEventHandler)VariableChangedHandlerd)?.Invoke(variable, args);
        }
    }
}
