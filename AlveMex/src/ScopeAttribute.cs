/*
 * Non-inherited attribute for nearly any code element, holding four settings that default to
 * enabled, visible, persistent and a target of "all"; AllowMultiple lets one element carry several
 * instances.
 */
using System;
using AlveMex.Data;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Struct, AllowMultiple = true, Inherited = false)]
internal sealed class ScopeAttribute : Attribute
{
    public bool Enabled { get; set; } = true;
    public bool Visible { get; set; } = true;
    public string Target { get; set; } = "all";
    public bool Persistent { get; set; } = true;
}
