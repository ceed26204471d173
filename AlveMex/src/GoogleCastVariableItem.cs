/*
 * Wraps a GoogleCastVariable. The attribute is copied once in the constructor, while GetId reads
 * the Id again from the variable returned by wecAoNa on each call.
 */
using System;
using AlveMex.App;
using AlveMex.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlveMex.App.Views;
using Xamarin.Forms.Extended;
using Xamarin.Essentials;

internal sealed class GoogleCastVariableItem : VariableBase
{
    private readonly CastAttribute attribute;

    public GoogleCastVariableItem(GoogleCastVariable variable)
      : base(variable)
    {
      this.attribute = variable.Attribute;
    }

    public string GetId() => this.GetCastVariable().Id;

    public CastAttribute GetAttribute() => this.attribute;

    public GoogleCastVariable GetCastVariable()
    {
      return this.wecAoNa() as GoogleCastVariable;
    }
}
