/*
 * Plain holder for a device's id, name and string attributes, each set and read through a pair of
 * overloaded methods.
 */
using System;
using System.Collections.Generic;

sealed class DeviceRecord2
{
    private String id;
    private String name;
    private Dictionary<String, String> attributes;

    public DeviceRecord2()
    {
    }

    public String Id()
    {
        return this.id;
    }

    public void Id(String id)
    {
        this.id = id;
    }

    public String Name()
    {
        return this.name;
    }

    public void Name(String name)
    {
        this.name = name;
    }

    /// <summary>
    /// Null until the setter is called, since the constructor creates no dictionary.
    /// </summary>
    public Dictionary<String, String> Attributes()
    {
        return this.attributes;
    }

    public void Attributes(Dictionary<String, String> attributes)
    {
        this.attributes = attributes;
    }
}
