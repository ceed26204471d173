/*
 * Wraps a CrestronControllerVariable and exposes its join type and join number, reading both from
 * the variable returned by wecAoNa each time.
 */
using AlveMex.App;
using AlveMex.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlveMex.App.Views;
using Xamarin.Forms.Extended;
using Xamarin.Essentials;

internal sealed class CrestronVariableItem : VariableBase
{
    public CrestronVariableItem(CrestronControllerVariable variable)
      : base(variable)
    {
    }

    public CrestronJoinType GetJoinType() => this.GetControllerVariable().JoinType;

    public int GetJoinNumber() => this.GetControllerVariable().JoinNumber;

    public CrestronControllerVariable GetControllerVariable()
    {
      return this.wecAoNa() as CrestronControllerVariable;
    }
}
