/*
 * Mutable holder for a channel's index and label, which start as 0 and null until set.
 */
using System;

internal sealed class ChannelInfo
{
    private Int32 _index;
    private String _label;

    public ChannelInfo()
    {
    }
    public Int32 GetIndex() => _index;
    public void SetIndex(Int32 index) => _index = index;

    public String GetLabel() => _label;
    public void SetLabel(String label) => _label = label;
}
