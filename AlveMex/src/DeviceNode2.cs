/*
 * Models one device as a node in a tree and maps the numeric type codes from a JSON record to a
 * KnxDataType. Each node carries settable descriptive fields, a link to its parent and a list of
 * its children. ResolveCategory reads three integer codes from the JSON, and also the name passed
 * in and this node's alias, kind and room, then returns a category without storing it. The caller
 * must store that result with SetCategory. TryFindColorChannels looks only at stored categories:
 * it searches the parent's children for a red, a green and a blue channel node. SetParent and
 * SetChildren are independent, so a parent link and the parent's child list are kept in step only
 * by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

internal sealed class DeviceNode2
{
    /// <summary>
    /// Fixed at construction and exposed through Id(); it has no setter.
    /// </summary>
    private readonly int id;
    private string kind;
    private string model;
    private string name;
    private double level;
    private string alias;
    private string location;
    private string roomName;
    private DateTime lastSeen;
    private bool enabled;
    /// <summary>
    /// Holds the enum's default value until SetCategory is called, because ResolveCategory only
    /// returns its result and never writes this field.
    /// </summary>
    private KnxDataType category;
    /// <summary>
    /// Starts as an empty list, but SetChildren can replace it with any list, including one shared
    /// with other nodes.
    /// </summary>
    private List<DeviceNode2> children;
    private DeviceNode2 parent;

    /// <summary>
    /// Only children and enabled get explicit values here. The strings stay null, level stays 0 and
    /// lastSeen stays default(DateTime) until their setters run.
    /// </summary>
    public DeviceNode2(int id)
    {
        this.id = id;
        this.SetChildren(new List<DeviceNode2>());
        this.SetEnabled(true);
    }

    public int Id()
    {
        return this.id;
    }

    public string GetKind()
    {
        return this.kind;
    }

    public void SetKind(string value)
    {
        this.kind = value;
    }

    public string GetModel()
    {
        return this.model;
    }

    public void SetModel(string value)
    {
        this.model = value;
    }

    public string GetName()
    {
        return this.name;
    }

    public void SetName(string value)
    {
        this.name = value;
    }

    public double GetLevel()
    {
        return this.level;
    }

    public void SetLevel(double value)
    {
        this.level = value;
    }

    public string GetAlias()
    {
        return this.alias;
    }

    public void SetAlias(string value)
    {
        this.alias = value;
    }

    public string GetLocation()
    {
        return this.location;
    }

    public void SetLocation(string value)
    {
        this.location = value;
    }

    public string GetRoomName()
    {
        return this.roomName;
    }

    public void SetRoomName(string value)
    {
        this.roomName = value;
    }

    public DateTime GetLastSeen()
    {
        return this.lastSeen;
    }

    public void SetLastSeen(DateTime value)
    {
        this.lastSeen = value;
    }

    public bool IsEnabled()
    {
        return this.enabled;
    }

    public void SetEnabled(bool value)
    {
        this.enabled = value;
    }

    public KnxDataType GetCategory()
    {
        return this.category;
    }

    public void SetCategory(KnxDataType value)
    {
        this.category = value;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so adding to it changes this node's children and
    /// what TryFindColorChannels sees on its siblings.
    /// </summary>
    public List<DeviceNode2> GetChildren()
    {
        return this.children;
    }

    public void SetChildren(List<DeviceNode2> value)
    {
        this.children = value;
    }

    public DeviceNode2 GetParent()
    {
        return this.parent;
    }

    public void SetParent(DeviceNode2 value)
    {
        this.parent = value;
    }

    /// <summary>
    /// Gives the last character of the alias as a one-character string, for example "Lamp 3" gives
    /// "3", or null when the alias is null or empty.
    /// </summary>
    public string GetTrailingCharacter()
    {
        if (string.IsNullOrEmpty(this.GetAlias()))
        {
            return null;
        }

        return this.GetAlias()[this.GetAlias().Length - 1].ToString();
    }

    /// <summary>
    /// Picks the category by nesting three checks: first Device_API, then Device_Type, then
    /// Device_SubType. A few branches also consult the name or this node's alias, kind or room, so
    /// those should be set before calling. Any combination that no branch matches stays Invalid.
    /// For example, API 4, type 0, subtype 51 with deviceName "Z-Wave Color Control Green Channel"
    /// gives CONTROL_LIGHT_ONLY_RGB_GREEN.
    /// </summary>
    public KnxDataType ResolveCategory(JToken json, string deviceName, int sync)
    {
        // These explicit JToken casts throw when a key is missing or its value can't be converted
        // to int, so a malformed record fails here instead of returning Invalid.
        int device_API = (int)json["Device_API"];
        int device_ID = (int)json["Device_Type"];
        int device_SubID = (int)json["Device_SubType"];
        KnxDataType knxDataType = KnxDataType.Invalid;
        if (device_API == 16)
        {
            if (device_ID == 1)
            {
                if (device_SubID == 0)
                {
                    knxDataType = KnxDataType.HUE_LIGHT;
                }
            }
            else if (device_ID == 2)
            {
                // Subtypes 0 and 1 share one result, and any other subtype leaves the result
                // Invalid.
                switch (device_SubID)
                {
                    case 0:
                    case 1:
                        knxDataType = KnxDataType.SONOS;
                        break;

                    case 2:
                        knxDataType = KnxDataType.RADIO_ZONE_2;
                        break;

                    case 5:
                        // RADIO is reachable from several code triples: here, from type 8 subtype
                        // 5 and from API 4 type 0 subtype 5.
                        knxDataType = KnxDataType.RADIO;
                        break;
                }
            }
            else if (device_ID == 3)
            {
                if (device_SubID == 0)
                {
                    knxDataType = KnxDataType.HOME_SECURITY_SYSTEM;
                }
            }
            else if (device_ID == 4)
            {
                if (device_SubID == 0)
                {
                    knxDataType = KnxDataType.MEDIACENTER;
                }
            }
            else if (device_ID == 6)
            {
                if (device_SubID == 1)
                {
                    knxDataType = KnxDataType.SYSTEM_MONITOR;
                }
                else if (device_SubID == 2)
                {
                    knxDataType = KnxDataType.WEBCAMS;
                }
            }
            else if (device_ID == 8)
            {
                if (device_SubID == 5)
                {
                    knxDataType = KnxDataType.RADIO;
                }
            }
            else if (device_ID == 99)
            {
                if (device_SubID == 0)
                {
                    knxDataType = KnxDataType.IMAGES;
                }
            }
        }
        else if (device_API == 4)
        {
            if (device_ID == 0)
            {
                if (device_SubID == 1)
                {
                    knxDataType = KnxDataType.RADIO_ZONE_2;
                }
                else if (device_SubID == 3)
                {
                    // The match ignores case and looks only at the end of the alias, so "Garden
                    // LUX" gives BRIGHTNESS but "Lux sensor" does not. A null alias yields false
                    // through the ?? and stays Invalid.
                    if (this.GetAlias()?.ToLower().EndsWith("lux") ?? false)
                    {
                        knxDataType = KnxDataType.BRIGHTNESS;
                    }
                }
                else if (device_SubID == 5)
                {
                    knxDataType = KnxDataType.RADIO;
                }
                else if (device_SubID == 37)
                {
                    knxDataType = KnxDataType.MOTION_OPENING_PERCENT;
                }
                else if (device_SubID == 38)
                {
                    knxDataType = KnxDataType.MOTION_OPENING_ANGLE;
                }
                else if (device_SubID == 48)
                {
                    knxDataType = KnxDataType.BINARY_VALUE;
                }
                else if (device_SubID == 51)
                {
                    // The exact, case-sensitive device names are tested before the alias, so a
                    // matching name wins whatever the alias says. Only then are the exact alias
                    // "Custom Color" and the alias prefixes tried.
                    if (deviceName == "Z-Wave Custom RGB")
                    {
                        knxDataType = KnxDataType.CONTROL_LIGHT_ONLY_RGB;
                    }
                    else if (deviceName == "Z-Wave Color Control Red Channel")
                    {
                        knxDataType = KnxDataType.CONTROL_LIGHT_ONLY_RGB_RED;
                    }
                    else if (deviceName == "Z-Wave Color Control Green Channel")
                    {
                        knxDataType = KnxDataType.CONTROL_LIGHT_ONLY_RGB_GREEN;
                    }
                    else if (deviceName == "Z-Wave Color Control Blue Channel")
                    {
                        knxDataType = KnxDataType.CONTROL_LIGHT_ONLY_RGB_BLUE;
                    }
                    else if (this.GetAlias() == "Custom Color")
                    {
                        knxDataType = KnxDataType.CONTROL_LIGHT_ONLY_RGB;
                    }
                    else if (this.GetAlias() != null)
                    {
                        // A null alias skips this path and stays Invalid, like the lux check above.
                        if (this.GetAlias().StartsWith("Red"))
                        {
                            // The prefix test is case-sensitive, so "Red strip" gives the red
                            // channel but "red strip" leaves Invalid.
                            knxDataType = KnxDataType.CONTROL_LIGHT_ONLY_RGB_RED;
                        }
                        else if (this.GetAlias().StartsWith("Green"))
                        {
                            knxDataType = KnxDataType.CONTROL_LIGHT_ONLY_RGB_GREEN;
                        }
                        else if (this.GetAlias().StartsWith("Blue"))
                        {
                            knxDataType = KnxDataType.CONTROL_LIGHT_ONLY_RGB_BLUE;
                        }
                    }
                }
                else if (device_SubID == 98)
                {
                    knxDataType = KnxDataType.TEMPERATURE;
                }
                else if (device_SubID == 102)
                {
                    knxDataType = KnxDataType.RGB;
                }
                else if (device_SubID == 107)
                {
                    knxDataType = KnxDataType.DISCRETE;
                }
                else if (device_SubID == 128)
                {
                    knxDataType = KnxDataType.CONTROL_LIGHT;
                }
            }
            else if (device_ID == 999 && sync != 2)
            {
                // Subtypes 16 and 18 both map to the percent category, while 17 maps to the angle
                // category.
                if (device_SubID == 16 || device_SubID == 18)
                {
                    knxDataType = KnxDataType.MOTION_OPENING_PERCENT;
                }
                else if (device_SubID == 17)
                {
                    knxDataType = KnxDataType.MOTION_OPENING_ANGLE;
                }
            }
        }
        else if (device_API == 256)
        {
            if (device_ID == 1)
            {
                if (device_SubID == 50)
                {
                    knxDataType = KnxDataType.LIGHT_LAMP_2;
                }
            }
            else if (device_ID == 3)
            {
                if (device_SubID == 50)
                {
                    knxDataType = KnxDataType.TV_RECEIVER;
                }
            }
            else if (device_ID == 4)
            {
                if (device_SubID == 50)
                {
                    knxDataType = KnxDataType.HAPTIC;
                }
            }
        }
        else if (device_API == 32)
        {
            if (device_ID == 1)
            {
                if (device_SubID == 0)
                {
                    knxDataType = KnxDataType.ANALYSER;
                }
            }
            else if (device_ID == 2)
            {
                if (device_SubID == 0)
                {
                    // Only the exact name "Art" is matched; any other name, including null, leaves
                    // Invalid.
                    switch (deviceName)
                    {
                        case "Art":
                            knxDataType = KnxDataType.IMAGE;
                            break;
                    }
                }
            }
            else if (device_ID == 4)
            {
                if (device_SubID == 0)
                {
                    knxDataType = KnxDataType.WEATHER_FORECAST;
                }
            }
            else if (device_ID == 8)
            {
                if (device_SubID == 0)
                {
                    // Either condition is enough, so a node with a different kind but the room
                    // name "Chromecast" still gets IMAGE. This subtype never stays Invalid,
                    // because every other kind or room, null included, falls to WEBCAM_MJPG.
                    if (this.GetKind() == "Image" || this.GetRoomName() == "Chromecast")
                    {
                        knxDataType = KnxDataType.IMAGE;
                    }
                    else
                    {
                        knxDataType = KnxDataType.WEBCAM_MJPG;
                    }
                }
            }
            else if (device_ID == 9)
            {
                if (device_SubID == 0)
                {
                    knxDataType = KnxDataType.WHEATHER_STATION_A;
                }
            }
            else if (device_ID == 10)
            {
                if (device_SubID == 0)
                {
                    knxDataType = KnxDataType.WHEATHER_STATION_B;
                }
            }
        }
        else if (device_API == 8)
        {
            // Unlike the other API branches, this one ignores Device_SubType entirely: type 10 or
            // 35 decides on its own.
            if (device_ID == 10)
            {
                knxDataType = KnxDataType.CALENDAR;
            }
            else if (device_ID == 35)
            {
                knxDataType = KnxDataType.PLAYLIST;
            }
        }
        return knxDataType;
    }

    /// <summary>
    /// Looks among the parent's children, which can include this node itself, for the first node
    /// stored with each of the three channel categories. It returns true only when all three exist.
    /// For example, a parent whose children hold only red and green channels gives false, and red
    /// comes back null even though it was found.
    /// </summary>
    public bool TryFindColorChannels(out DeviceNode2 red, out DeviceNode2 green, out DeviceNode2 blue)
    {
        DeviceNode2 parentNode = this.GetParent();

        // A node without a parent has no siblings to search, so it goes straight to the failure
        // path.
        if (parentNode != null)
        {
            // When several children share a category, FirstOrDefault returns the earliest one in
            // list order. The green and blue searches run only after the earlier colours are
            // found.
            red = parentNode.GetChildren().Where(t => t.GetCategory() == KnxDataType.CONTROL_LIGHT_ONLY_RGB_RED).FirstOrDefault();

            if (red != null)
            {
                green = parentNode.GetChildren().Where(t => t.GetCategory() == KnxDataType.CONTROL_LIGHT_ONLY_RGB_GREEN).FirstOrDefault();

                if (green != null)
                {
                    blue = parentNode.GetChildren().Where(t => t.GetCategory() == KnxDataType.CONTROL_LIGHT_ONLY_RGB_BLUE).FirstOrDefault();

                    if (blue != null)
                    {
                        return true;
                    }
                }
            }
        }

        // Each out parameter must be assigned on every path. Resetting all three here also
        // discards any partial match, so callers never receive a mix of found and missing
        // channels.
        red = null;
        green = null;
        blue = null;

        return false;
    }
}
