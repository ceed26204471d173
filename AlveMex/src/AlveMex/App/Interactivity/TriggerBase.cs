/*
 * Shared base for triggers, giving each a replaceable list of setters.
 */
using System.Collections.Generic;

namespace AlveMex.App.Interactivity
{
    internal abstract class TriggerBase
    {
        internal List<Setter> Setters { get; set; }
    }
}
