/*
 * Border settings held as strings for a control, together with that control's list of triggers.
 */
namespace AlveMex.Data
{
    using System.Collections.Generic;

    public interface IBorderControl
    {
        string Border { get; set; }
        string BorderThickness { get; set; }
        string CornerRadius { get; set; }
        List<TriggerBase> Triggers { get; set; }
    }
}
