/*
 * Builds a DeviceGroup whose Members field joins the member names set beforehand, then passes it
 * to the base builder.
 */
using System;
using System.Collections.Generic;
using AlveMex.Data;

internal sealed class DeviceGroupBuilder : DeviceBuilder
{
    private List<String> p;

    public DeviceGroupBuilder(string id) : base(id)
    {
    }

    public List<String> GetMemberNames()
    {
        return p;
    }

    public void SetMemberNames(List<String> p)
    {
        this.p = p;
    }

    public override Device ToDevice()
    {
        AlveMex.Data.DeviceGroup result = new AlveMex.Data.DeviceGroup();

        // Names ["A","B"] become "A\rB"; if SetMemberNames was never called, the null list makes
        // String.Join throw ArgumentNullException.
        result.Members = String.Join("\r", this.GetMemberNames());
        base.a(result);

        return result;
    }

}
