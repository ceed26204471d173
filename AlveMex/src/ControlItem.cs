using System;
using System.Xml.Serialization;

using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;

using AlveMex.Data;

internal sealed class ControlItem : VariableBase
{
    public ControlItem(NestClientVariable variable) : base(variable)
    {
    }

    public string GetId()
    {
        return this.GetVariable().Id;
    }

    public PropertyKey GetAttribute()
    {
        return this.GetVariable().Attribute;
    }

    public NestClientVariable GetVariable()
    {
        return base.GetSource() as NestClientVariable;
    }

    /// <summary>
    /// A "quartz.legacy.a.b" id becomes "quartz.b". Other ids are returned unchanged.
    /// </summary>
    public string GetNormalizedId()
    {
        string id = this.GetId();
        if (id.StartsWith("quartz.legacy."))
        {
            int lastIndex = id.LastIndexOf('.');
            string temp = id.Substring(lastIndex + 1);
            return "quartz." + temp;
        }
        return id;
    }

    public string GetModuleId()
    {
        string id = this.GetId();
        if (id.StartsWith("quartz.legacy."))
        {
            int lastIndex = id.LastIndexOf('.');
            // 14 is the length of "quartz.legacy.", so "quartz.legacy.a.b" yields "a". With no dot
            // after the prefix, the length is -1 and Substring throws.
            return id.Substring(14, lastIndex - 14);
        }
        return id;
    }
}
