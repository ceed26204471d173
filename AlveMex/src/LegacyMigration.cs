/*
 * Converts a project saved in the older format into the newer set of files. It works on the shared
 * Current objects of Project, DesignerSettings, Shortcuts, Groups, Devices and PageReferences, and
 * saves each result through App.Current.Manager. MigrateAll is the entry point and runs the steps
 * in a fixed order: designer settings, rooms, shortcuts, pages, then devices. Pages are converted
 * while Devices.Current still holds the legacy sources, because tile templates and the layout
 * builder's device list are read from them. Device sources are rewritten last. Script text in
 * pages, device variables and TCP clients all goes through one shared set of string replacements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using AlveMex.App;

/// <summary>
/// Has no fields of its own. All state passes through the Current instances of the data classes
/// that each step reads and writes.
/// </summary>
static class LegacyMigration
{
    /// <summary>
    /// Parses with the invariant culture and NumberStyles.Number, so "18.5" reads as 18.5 whatever
    /// the system locale is. A sign and thousands separators are accepted; exponent notation is
    /// not.
    /// </summary>
    static bool TryParseDouble(string text, out double value)
    {
        return Double.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value);
    }
    
    /// <summary>
    /// Splits a screen diagonal into width and height for an aspect ratio written as "W:H". A null
    /// ratio, a string without exactly two parts, or a part that fails to parse leaves both outputs
    /// at zero and returns false.
    /// </summary>
    public static bool TryGetScreenSize(string aspectRatio, double diagonal, bool isLandscape, out double width, out double height)
    {
        if (aspectRatio != null)
        {
            var parts = aspectRatio.Split(':');

            // "16x9" and "16:9:1" fail the two-part check, while fractional parts such as "19.5:9"
            // pass it.
            if (parts.Length == 2 && LegacyMigration.TryParseDouble(parts[0], out var first) && LegacyMigration.TryParseDouble(parts[1], out var second))
            {
                var ratio = 0d;

                // The ratio is width divided by height. Landscape takes the first number as the
                // width side; portrait takes the second.
                if (isLandscape)
                {
                    ratio = first / second;
                }
                else
                {
                    ratio = second / first;
                }

                // Follows from width = ratio × height and width² + height² = diagonal². Example:
                // "16:9", landscape, diagonal 10 gives ratio 1.778, so height = 10 / √4.16 ≈ 4.90
                // and width ≈ 8.72. In portrait the two results swap.
                height = diagonal / System.Math.Sqrt(System.Math.Pow(ratio, 2) + 1);

                // The same relation solved for width: width = diagonal / √(1/ratio² + 1). A zero
                // part does not throw. It makes the ratio zero, infinite or NaN, and true is still
                // returned.
                width = diagonal / System.Math.Sqrt(1 / System.Math.Pow(ratio, 2) + 1);
                
                return true;
            }
        }

        // Reached for a null, malformed or unparsable ratio.
        width = 0;
        height = 0;

        return false;
    }
    
    /// <summary>
    /// Picks a fixed resolution from the legacy aspect ratio string, and for some ratios from the
    /// screen size as well. In every case height is the larger figure, so each result is
    /// portrait-shaped. Any ratio not listed, including null, falls through to 1920 by 1080. The
    /// method always returns true.
    /// </summary>
    static bool GetDefaultResolution(double screenSize, string aspectRatio, out double width, out double height)
    {
        // Matching is exact and case-sensitive, so a ratio with extra spaces, such as "16:9 ",
        // takes the default branch.
        switch (aspectRatio)
        {
            case "5:4":

                height = 1280;
                width = 1024;

                break;

            case "4:3":

                // Thresholds are checked from largest to smallest: 12.9 and above, then 10.5 up to
                // 12.9, then anything smaller. Example: a size of 11 gives 1112 by 834.
                if (screenSize >= 12.9)
                {
                    height = 1366;
                    width = 1024;
                }
                else if (screenSize >= 10.5)
                {
                    height = 1112;
                    width = 834;
                }
                else
                {
                    height = 1024;
                    width = 768;
                }

                break;

            case "3:2":

                height = 1440;
                width = 960;

                break;

            case "16:10":

                height = 1280;
                width = 800;

                break;

            case "5:3":

                height = 640;
                width = 384;

                break;

            case "16:9":

                // Only a size equal to 4.7 selects 667 by 375. Every other size below 13 gets 736
                // by 414, and 13 or more gets 1920 by 1080.
                if (screenSize < 13)
                {
                    if (screenSize == 4.7)
                    {
                        height = 667;
                        width = 375;
                    }
                    else
                    {
                        height = 736;
                        width = 414;
                    }
                }
                else
                {
                    height = 1920;
                    width = 1080;
                }

                break;

            case "18:9":

                height = 823;
                width = 411;

                break;

            case "19:9":

                height = 760;
                width = 360;

                break;

            case "18.5:9":

                height = 740;
                width = 360;

                break;

            case "19.5:9":

                // Sizes 6.5 and 6.1 both give 896 by 414; any other size gives 812 by 375.
                if (screenSize == 6.5)
                {
                    height = 896;
                    width = 414;
                }
                else if (screenSize == 6.1)
                {
                    height = 896;
                    width = 414;
                }
                else
                {
                    height = 812;
                    width = 375;
                }

                break;

            // Also reached when aspectRatio is null, because a switch on a null string matches
            // none of the cases.
            default:

                height = 1920;
                width = 1080;

                break;
        }

        return true;
    }
    
    /// <summary>
    /// Maps the three TV platforms to Unknown and passes every other value through unchanged, so a
    /// migrated display profile never carries a TV platform.
    /// </summary>
    static AlveMex.Data.MobileOS NormalizePlatform(AlveMex.Data.MobileOS platform)
    {
        switch (platform)
        {
            case AlveMex.Data.MobileOS.AndroidTV:
            case AlveMex.Data.MobileOS.FireTV:
            case AlveMex.Data.MobileOS.tvOS:

                return AlveMex.Data.MobileOS.Unknown;
        }

        return platform;
    }

    /// <summary>
    /// Builds new designer settings from Project.Current and saves them into the directory.
    /// CreateNew must run first, because every later assignment writes to DesignerSettings.Current.
    /// Both display profiles take their platform from NormalizePlatform and their size from
    /// GetDefaultResolution.
    /// </summary>
    static void MigrateDesignerSettings(string directory)
    {
        AlveMex.Data.DesignerSettings.CreateNew();

        var project = AlveMex.Data.Project.Current;

        // The boolean result is discarded; GetDefaultResolution fills both outputs in every
        // branch.
        LegacyMigration.GetDefaultResolution(project.DesignScreenSize, project.DesignAspectRatio, out var designWidth, out var designHeight);
        LegacyMigration.GetDefaultResolution(project.SimulatorScreenSize, project.SimulatorAspectRatio, out var simulatorWidth, out var simulatorHeight);

        var designProfile = new AlveMex.Data.DisplayProfile();

        designProfile.Platform = LegacyMigration.NormalizePlatform(project.DesignPlatform);
        designProfile.Width = designWidth;
        designProfile.Height = designHeight;

        var simulatorProfile = new AlveMex.Data.DisplayProfile();

        simulatorProfile.Platform = LegacyMigration.NormalizePlatform(project.SimulatorPlatform);
        simulatorProfile.Width = simulatorWidth;
        simulatorProfile.Height = simulatorHeight;

        // Most values are copied straight from the project, including the FTP details, the
        // settings password and the publish settings. HideToasts, Version and ZoomLevel get fixed
        // values instead.
        AlveMex.Data.DesignerSettings.Current.AccentColor = project.AccentColor;
        AlveMex.Data.DesignerSettings.Current.DesignProfile = designProfile;
        AlveMex.Data.DesignerSettings.Current.FtpPassword = project.FtpPassword;
        AlveMex.Data.DesignerSettings.Current.FtpUrl = project.FtpUrl;
        AlveMex.Data.DesignerSettings.Current.FtpUsername = project.FtpUsername;
        AlveMex.Data.DesignerSettings.Current.HideToasts = false;
        AlveMex.Data.DesignerSettings.Current.IsDarkBackground = project.IsDarkBackground;
        AlveMex.Data.DesignerSettings.Current.IsLandscape = project.IsLandscape;
        AlveMex.Data.DesignerSettings.Current.OrientationLock = project.OrientationLock;
        AlveMex.Data.DesignerSettings.Current.PublishSettings = project.PublishSettings;
        AlveMex.Data.DesignerSettings.Current.SettingsPassword = project.SettingsPassword;
        AlveMex.Data.DesignerSettings.Current.SimulatorProfile = simulatorProfile;
        // IsLegacy is the inverse of the project's SupportsDeviceObjects flag.
        AlveMex.Data.DesignerSettings.Current.IsLegacy = project.SupportsDeviceObjects == false;
        AlveMex.Data.DesignerSettings.Current.Version = "3.0.0.0";
        AlveMex.Data.DesignerSettings.Current.ZoomLevel = 1;

        // Saving happens only after every field is set, so the written file holds the complete
        // settings object.
        App.Current.Manager.SaveDesignerSettingsFile(directory);
    }

    /// <summary>
    /// Loads shortcuts from the project's shortcut data, moves each Title into DisplayName and
    /// leaves Title null, then saves the shortcuts file to the directory.
    /// </summary>
    static void MigrateShortcuts(string directory)
    {
        AlveMex.Data.Shortcuts.Load(AlveMex.Data.Project.Current.Shortcuts);

        foreach (var shortcut in AlveMex.Data.Shortcuts.Current.Items)
        {
            // DisplayName has to be copied before Title is cleared; swapping the two steps would
            // lose the text.
            shortcut.DisplayName = shortcut.Title;
            shortcut.Title = null;
        }

        App.Current.Manager.SaveShortcutsFile(directory);
    }

    /// <summary>
    /// Rewrites the device sources in Devices.Current into their newer forms and saves the devices
    /// file. First every source gets a DisplayName and has its scripts migrated. Then each legacy
    /// family is fixed in place, or merged and converted into new sources that are added while the
    /// old ones are removed. Variables with no counterpart on a new source are gathered and
    /// attached to one VirtualDevice at the end. If Devices.Current or its Sources is null, nothing
    /// is changed and nothing is saved.
    /// </summary>
    static void MigrateDevices(string directory)
    {
        if (AlveMex.Data.Devices.Current?.Sources != null)
        {
            // Shared by the Dropcam and NestThermostat loops and keyed by account user name.
            // Cameras and thermostats with the same user name therefore end up on a single
            // NestClient.
            var nestClients = new Dictionary<string, AlveMex.Data.NestClient>();
            // Collects variables from several converters below. They are attached to a
            // VirtualDevice only after every source has been processed.
            var virtualVariables = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.BaseDeviceVariable>();

            foreach (var source in AlveMex.Data.Devices.Current.Sources)
            {
                // Every source present at this point gets DisplayName copied from Name. Sources
                // created later in this method do not pass through this loop.
                source.DisplayName = source.Name;

                if (source.Variables != null)
                {
                    foreach (var variable in source.Variables)
                    {
                        // Null and empty handlers are skipped, because MigrateScript calls Replace
                        // on the text itself.
                        if (!String.IsNullOrEmpty(variable.ValueChanged))
                        {
                            variable.ValueChanged = LegacyMigration.MigrateScript(variable.ValueChanged);
                        }
                    }
                }

                if (source.Devices != null)
                {
                    foreach (var device in source.Devices)
                    {
                        if (device.Capabilities != null)
                        {
                            // A plain substring replacement inside the capability string turns
                            // MediaSources into MediaBrowser.
                            device.Capabilities = device.Capabilities.Replace("MediaSources", "MediaBrowser");
                            device.Capabilities = device.Capabilities.Replace("Events", "Events");
                        }
                    }
                }
            }
            
            // TCP clients keep their type; only their MessageReceived script text is rewritten.
            foreach (var tcpClient in AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.TcpClient>().ToArray())
            {
                if (!String.IsNullOrEmpty(tcpClient.MessageReceived))
                {
                    tcpClient.MessageReceived = LegacyMigration.MigrateScript(tcpClient.MessageReceived);
                }
            }
            
            // Each Directv variable with an empty Identifier takes the source's DefaultRoom.
            // Variables that already have an Identifier keep it.
            foreach (var directv in AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.Directv>().ToArray())
            {
                foreach (AlveMex.Data.DirectvVariable variable in directv.Variables)
                {
                    if (String.IsNullOrEmpty(variable.Identifier))
                    {
                        variable.Identifier = directv.DefaultRoom;
                    }
                }
            }
            
            // SmartThingsHub sources stay in the list, but their stored access token is set to an
            // empty string.
            foreach (var smartThingsHub in AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.SmartThingsHub>().ToArray())
            {
                smartThingsHub.AccessToken = String.Empty;
            }
            
            // For WinkHub variables whose Attribute ends in "_f", every "_f" occurrence is
            // removed, so "temperature_f" becomes "temperature". Null attributes and other
            // attributes keep their value.
            foreach (var winkHub in AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.WinkHub>().ToArray())
            {
                foreach (AlveMex.Data.WinkVariable variable in winkHub.Variables)
                {
                    if (variable.Attribute != null && variable.Attribute.EndsWith("_f"))
                    {
                        variable.Attribute = variable.Attribute.Replace("_f", "");
                    }
                    else
                    {
                        variable.Attribute = variable.Attribute;
                    }
                }
            }

            // LyricThermostat variables with no DeviceID take the DeviceID of their source.
            foreach (var lyricThermostat in AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.LyricThermostat>().ToArray())
            {
                foreach (AlveMex.Data.LyricThermostatVariable variable in lyricThermostat.Variables)
                {
                    if (String.IsNullOrEmpty(variable.DeviceID))
                    {
                        variable.DeviceID = lyricThermostat.DeviceID;
                    }
                }
            }

            // Each VeraController variable gets a short lowercase DisplayVariable, chosen from the
            // legacy name and, in several cases, also from DisplayService. Afterwards
            // CommandService is filled in and DisplayService is cleared.
            foreach (var veraController in AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.VeraController>().ToArray())
            {
                foreach (AlveMex.Data.VeraControllerVariable variable in veraController.Variables)
                {
                    string name = null;

                    // Cases that test DisplayService leave name null when the service differs, and
                    // the fallback below then lowercases the original. Example: "Status" with the
                    // DoorLock1 service gives "locked", while "Status" with any other service
                    // gives "status".
                    switch (variable.DisplayVariable)
                    {
                        case "Status":

                            if (variable.DisplayService == "urn:micasaverde-com:serviceId:DoorLock1")
                            {
                                name = "locked";
                            }

                            break;

                        case "CommFailure":

                            name = "commFailure";

                            break;

                        case "CurrentColor":

                            name = "color";

                            break;

                        case "LoadLevelStatus":

                            name = "level";

                            break;

                        case "ModeStatus":

                            if (variable.DisplayService == "urn:upnp-org:serviceId:HVAC_UserOperatingMode1")
                            {
                                name = "mode";
                            }

                            break;

                        case "ModeState":

                            if (variable.DisplayService == "urn:upnp-org:serviceId:HVAC_OperatingState1")
                            {
                                name = "hvacstate";
                            }

                            break;

                        case "Mode":

                            if (variable.DisplayService == "urn:upnp-org:serviceId:HVAC_FanOperatingMode1")
                            {
                                name = "fanmode";
                            }

                            break;

                        case "FanStatus":

                            if (variable.DisplayService == "urn:upnp-org:serviceId:HVAC_FanOperatingMode1")
                            {
                                name = "fan";
                            }

                            break;

                        case "CurrentTemperature":

                            name = "temperature";

                            break;

                        case "CurrentSetpoint":

                            if (variable.DisplayService == "urn:upnp-org:serviceId:TemperatureSetpoint1_Cool")
                            {
                                name = "cool";
                            }
                            else if (variable.DisplayService == "urn:upnp-org:serviceId:TemperatureSetpoint1_Heat")
                            {
                                name = "heat";
                            }

                            break;

                        case "CurrentLevel":

                            if (variable.DisplayService == "urn:micasaverde-com:serviceId:HumiditySensor1")
                            {
                                name = "humidity";
                            }
                            else if (variable.DisplayService == "urn:micasaverde-com:serviceId:LightSensor1")
                            {
                                name = "light";
                            }

                            break;
                    }

                    // Fallback for names not matched above. A null DisplayVariable stays null.
                    if (name == null)
                    {
                        name = variable.DisplayVariable?.ToLower();
                    }

                    variable.DisplayVariable = name;

                    // Camera1 variables always get Camera1 as their command service, replacing any
                    // value already set. Other variables keep a non-empty CommandService, or else
                    // copy DisplayService. Example: DisplayService TemperatureSetpoint1_Heat with
                    // no CommandService ends with that service as CommandService.
                    if (variable.DisplayService == "urn:micasaverde-com:serviceId:Camera1")
                    {
                        variable.CommandService = "urn:micasaverde-com:serviceId:Camera1";
                    }

                    if (String.IsNullOrEmpty(variable.CommandService))
                    {
                        variable.CommandService = variable.DisplayService;
                    }

                    // Cleared last, because both steps above read it.
                    variable.DisplayService = null;
                }
            }
            
            // UpnpMediaServer1 sources are dropped along with their variables. ToArray takes a
            // snapshot first, because removing from Sources while enumerating the live query would
            // change the collection being walked.
            foreach (var mediaServer in AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.UpnpMediaServer1>().ToArray())
            {
                AlveMex.Data.Devices.Current.Sources.Remove(mediaServer);
            }

            // Snapshot taken before any root devices are added, so the new UpnpRootDevice sources
            // are never picked up here.
            var upnpDevices = AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.LegacyUpnpDevice>().ToArray();
            
            if (upnpDevices.Length > 0)
            {
                // One UpnpRootDevice is made for each distinct RootUDN, and the anonymous type
                // pairs that UDN with its legacy devices. Example: three legacy devices sharing
                // one RootUDN plus one device with another RootUDN produce two root devices.
                foreach (var group in upnpDevices.GroupBy(upnpDevice => upnpDevice.RootUDN, upnpDevice => upnpDevice, (rootUdn, devices) => new {Udn = rootUdn, Devices = devices.ToList()}))
                {
                    var rootDevice = new AlveMex.Data.UpnpRootDevice();

                    // Starts with the first device's name. A media renderer in the group replaces
                    // it below, and when there are several renderers the last one wins.
                    rootDevice.Name = group.Devices.First().Name;
                    rootDevice.Devices = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.Device>();
                    rootDevice.Variables = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.BaseDeviceVariable>();
                    rootDevice.UDN = group.Udn;

                    AlveMex.Data.Devices.Current.Sources.Add(rootDevice);

                    foreach (var legacyDevice in group.Devices)
                    {
                        // Every legacy device is removed whatever its type. One that is not a
                        // binary light, dimmable light or media renderer contributes no variables.
                        AlveMex.Data.Devices.Current.Sources.Remove(legacyDevice);
                        
                        if (legacyDevice is AlveMex.Data.UpnpBinaryLight1 binaryLight)
                        {
                            // Each converted variable is keyed by its child device's own UDN,
                            // while the root device carries the shared RootUDN.
                            var udn = binaryLight.UDN;

                            foreach (AlveMex.Data.UpnpBinaryLight1Variable variable in binaryLight.Variables)
                            {
                                // Binary lights keep only the power attribute; other attributes
                                // are dropped.
                                if (variable.Attribute == AlveMex.Data.UpnpBinaryLightAttribute.power)
                                {
                                    rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                    {
                                        Name = variable.Name,
                                        Id = udn,
                                        Attribute = AlveMex.Data.UpnpDeviceAttribute.power
                                    });
                                }
                            }
                        }
                        else if (legacyDevice is AlveMex.Data.UpnpDimmableLight1 dimmableLight)
                        {
                            var udn = dimmableLight.UDN;

                            foreach (AlveMex.Data.UpnpDimmableLight1Variable variable in dimmableLight.Variables)
                            {
                                // Dimmable lights keep level and power; any other attribute is
                                // dropped without a replacement.
                                switch (variable.Attribute)
                                {
                                    case AlveMex.Data.UpnpDimmableLightAttribute.level:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.level
                                        });

                                        break;

                                    case AlveMex.Data.UpnpDimmableLightAttribute.power:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.power
                                        });

                                        break;
                                }
                            }
                        }
                        else if (legacyDevice is AlveMex.Data.UpnpMediaRenderer1 mediaRenderer)
                        {
                            var udn = mediaRenderer.UDN;

                            rootDevice.Name = mediaRenderer.Name;

                            foreach (AlveMex.Data.UpnpMediaRenderer1Variable variable in mediaRenderer.Variables)
                            {
                                // Maps each legacy renderer attribute onto the unified UPnP
                                // attribute set, and several legacy names collapse onto one.
                                // Example: album_artist, current_artist_name,
                                // current_track_creator and player_artist all become
                                // current_track_creator.
                                switch (variable.Attribute)
                                {
                                    case AlveMex.Data.UpnpMediaRendererAttribute.album_artist:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track_creator
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.current_track_album:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track_album
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.current_track_album_art_uri:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track_album_art_uri
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.volume:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.volume
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.mute:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.mute
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.player_source:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.source
                                        });

                                        break;

                                    // queue_index and track_index both become current_track, while
                                    // the legacy current_track becomes relative_time_position.
                                    case AlveMex.Data.UpnpMediaRendererAttribute.queue_index:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.av_transport_uri:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.av_transport_uri
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.queue_duration:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track_duration
                                        });
            
                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.queue_position:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.relative_time_position
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.current_track_creator:
                                    case AlveMex.Data.UpnpMediaRendererAttribute.current_artist_name:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track_creator
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.current_track_duration:
                                    case AlveMex.Data.UpnpMediaRendererAttribute.current_track_duration_total_seconds:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track_duration
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.current_track:
                                    case AlveMex.Data.UpnpMediaRendererAttribute.relative_time_position:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.relative_time_position
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.track_index:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.current_track_title:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track_title
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.feedback:
                                    case AlveMex.Data.UpnpMediaRendererAttribute.player_feedback:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.transport_status
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.device_icon:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.artwork
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.current_play_mode:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_play_mode
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.cross_fade_mode:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.fade_mode
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.transport_state:
                                    case AlveMex.Data.UpnpMediaRendererAttribute.current_transport_state:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.transport_state
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.player_playback:
                                    case AlveMex.Data.UpnpMediaRendererAttribute.is_playing:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.playback
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.player_albumart_url:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track_album_art_uri
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.player_artist:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track_creator
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.player_album:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track_album
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.player_track:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.current_track_title
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.player_shuffle:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.shuffle
                                        });

                                        break;

                                    case AlveMex.Data.UpnpMediaRendererAttribute.player_repeat:

                                        rootDevice.Variables.Add(new AlveMex.Data.UpnpDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            Id = udn,
                                            Attribute = AlveMex.Data.UpnpDeviceAttribute.repeat
                                        });

                                        break;

                                    // Renderer attributes with no counterpart become plain virtual
                                    // variables with an empty default. The variable name is kept,
                                    // but the link to the device is not.
                                    default:

                                        virtualVariables.Add(new AlveMex.Data.VirtualDeviceVariable()
                                        {
                                            Name = variable.Name,
                                            DefaultValue = ""
                                        });

                                        break;
                                }
                            }
                        }
                    }
                }
            }

            // All Sonos sources are merged into one new Sonos source. The snapshot is taken before
            // the new source is added, so it is never merged into itself.
            var sonosDevices = AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.Sonos>().ToArray();

            if (sonosDevices.Length > 0)
            {
                // Names of the devices under every source. The generated name has to differ from
                // all of them.
                var deviceNames = AlveMex.Data.Devices.Current.Sources.SelectMany(source => source.Devices).Select(device => device.Name).ToList();
                var sonos = new AlveMex.Data.Sonos();

                // NameGenerator.Generate receives "Sonos" as its base and a check that rejects any
                // name already in deviceNames.
                sonos.Name = AlveMex.AutoGen.NameGenerator.Generate("Sonos", name => !deviceNames.Contains(name));
                sonos.Devices = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.Device>();
                sonos.Variables = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.BaseDeviceVariable>();

                AlveMex.Data.Devices.Current.Sources.Add(sonos);

                foreach (var oldSonos in sonosDevices)
                {
                    AlveMex.Data.Devices.Current.Sources.Remove(oldSonos);

                    // Child devices move to the merged source unchanged.
                    foreach (var device in oldSonos.Devices)
                    {
                        sonos.Devices.Add(device);
                    }

                    foreach (AlveMex.Data.SonosVariable variable in oldSonos.Variables)
                    {
                        // The original variable objects are moved, not copied. Each one's Id is
                        // set to the UDN of the Sonos source it came from.
                        variable.Id = oldSonos.UDN;

                        sonos.Variables.Add(variable);
                    }
                }
            }
            
            // Sources of the four UpnpBelkin types are folded into one new WemoClient, named and
            // filled the same way as the merged Sonos source above.
            var belkinDevices = AlveMex.Data.Devices.Current.Sources.Where(source => source is AlveMex.Data.UpnpBelkinSwitch1 || source is AlveMex.Data.UpnpBelkinInsight1 || source is AlveMex.Data.UpnpBelkinDimmer1 || source is AlveMex.Data.UpnpBelkinLightSwitch1).ToArray();

            if (belkinDevices.Length > 0)
            {
                var deviceNames = AlveMex.Data.Devices.Current.Sources.SelectMany(source => source.Devices).Select(device => device.Name).ToList();
                var wemo = new AlveMex.Data.WemoClient();

                wemo.Name = AlveMex.AutoGen.NameGenerator.Generate("Wemo", name => !deviceNames.Contains(name));
                wemo.Devices = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.Device>();
                wemo.Variables = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.BaseDeviceVariable>();

                AlveMex.Data.Devices.Current.Sources.Add(wemo);

                foreach (var belkinDevice in belkinDevices)
                {
                    AlveMex.Data.Devices.Current.Sources.Remove(belkinDevice);

                    foreach (var device in belkinDevice.Devices)
                    {
                        wemo.Devices.Add(device);
                    }
                    
                    // UpnpBelkinSwitch1, UpnpBelkinInsight1 and UpnpBelkinLightSwitch1 keep only
                    // binary_state; UpnpBelkinDimmer1 also keeps brightness. Each
                    // WemoClientVariable takes as its Id the UDN of the source it came from.
                    switch (belkinDevice)
                    {
                        case AlveMex.Data.UpnpBelkinSwitch1 belkinSwitch:
                            
                            var udn = belkinSwitch.UDN;

                            foreach (AlveMex.Data.UpnpBelkinSwitch1Variable variable in belkinSwitch.Variables)
                            {
                                if (variable.Attribute == AlveMex.Data.UpnpBelkinSwitchAttribute.binary_state)
                                {
                                    wemo.Variables.Add(new AlveMex.Data.WemoClientVariable()
                                    {
                                        Name = variable.Name,
                                        Id = udn,
                                        Attribute = AlveMex.Data.WemoClientAttribute.binary_state
                                    });
                                }
                            }

                            break;
                            
                        case AlveMex.Data.UpnpBelkinInsight1 belkinInsight:
                            
                            foreach (AlveMex.Data.UpnpBelkinInsight1Variable variable in belkinInsight.Variables)
                            {
                                if (variable.Attribute == AlveMex.Data.UpnpBelkinInsightAttribute.binary_state)
                                {
                                    wemo.Variables.Add(new AlveMex.Data.WemoClientVariable()
                                    {
                                        Name = variable.Name,
                                        Id = belkinInsight.UDN,
                                        Attribute = AlveMex.Data.WemoClientAttribute.binary_state
                                    });
                                }
                            }

                            break;
                            
                        case AlveMex.Data.UpnpBelkinDimmer1 belkinDimmer:
                            
                            foreach (AlveMex.Data.UpnpBelkinDimmer1Variable variable in belkinDimmer.Variables)
                            {
                                switch (variable.Attribute)
                                {
                                    case AlveMex.Data.UpnpBelkinDimmerAttribute.binary_state:

                                        wemo.Variables.Add(new AlveMex.Data.WemoClientVariable()
                                        {
                                            Name = variable.Name,
                                            Id = belkinDimmer.UDN,
                                            Attribute = AlveMex.Data.WemoClientAttribute.binary_state
                                        });

                                        break;

                                    case AlveMex.Data.UpnpBelkinDimmerAttribute.brightness:

                                        wemo.Variables.Add(new AlveMex.Data.WemoClientVariable()
                                        {
                                            Name = variable.Name,
                                            Id = belkinDimmer.UDN,
                                            Attribute = AlveMex.Data.WemoClientAttribute.brightness
                                        });

                                        break;
                                }
                            }

                            break;
                            
                        case AlveMex.Data.UpnpBelkinLightSwitch1 belkinLightSwitch:
                            
                            foreach (AlveMex.Data.UpnpBelkinLightSwitch1Variable variable in belkinLightSwitch.Variables)
                            {
                                if (variable.Attribute == AlveMex.Data.UpnpBelkinLightSwitchAttribute.binary_state)
                                {
                                    wemo.Variables.Add(new AlveMex.Data.WemoClientVariable()
                                    {
                                        Name = variable.Name,
                                        Id = belkinLightSwitch.UDN,
                                        Attribute = AlveMex.Data.WemoClientAttribute.binary_state
                                    });
                                }
                            }

                            break;
                    }
                }
            }

            // Dropcam sources become variables on a NestClient per user name. The client is
            // created on first use and stored in nestClients, so the thermostat loop can reuse it.
            foreach (var dropcam in AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.Dropcam>().ToArray())
            {
                // UserName must not be null here, because a Dictionary lookup rejects a null key.
                if (!nestClients.TryGetValue(dropcam.UserName, out var nestClient))
                {
                    nestClient = new AlveMex.Data.NestClient();
                    // A user name U gives a client named "Nest (U)" whose Email is also U.
                    nestClient.Name = "Nest (" + dropcam.UserName + ")";
                    nestClient.Email = dropcam.UserName;
                    nestClient.Variables = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.BaseDeviceVariable>();
                    nestClient.Devices = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.Device>();

                    nestClients.Add(dropcam.UserName, nestClient);

                    AlveMex.Data.Devices.Current.Sources.Add(nestClient);
                }

                foreach (AlveMex.Data.DropcamVariable variable in dropcam.Variables)
                {
                    // Built from a fixed prefix, the camera's Name and its UUID, so all variables
                    // of one camera share one id.
                    var id = "quartz.legacy." + dropcam.Name + "." + dropcam.UUID;

                    // is_streaming, AudioInputEnabled and PublicShareUrl become NestClient
                    // attributes, with AudioInputEnabled mapped to mute_microphone. StreamUrl
                    // becomes a virtual variable. Any other attribute is dropped.
                    switch (variable.Attribute)
                    {
                        case AlveMex.Data.DropcamAttribute.is_streaming:

                            nestClient.Variables.Add(new AlveMex.Data.NestClientVariable()
                            {
                                Name = variable.Name,
                                Id = id,
                                Attribute = AlveMex.Data.NestClientAttribute.is_streaming
                            });

                            break;

                        case AlveMex.Data.DropcamAttribute.StreamUrl:

                            virtualVariables.Add(new AlveMex.Data.VirtualDeviceVariable()
                            {
                                Name = variable.Name,
                                DefaultValue = ""
                            });

                            break;

                        case AlveMex.Data.DropcamAttribute.AudioInputEnabled:

                            nestClient.Variables.Add(new AlveMex.Data.NestClientVariable()
                            {
                                Name = variable.Name,
                                Id = id,
                                Attribute = AlveMex.Data.NestClientAttribute.mute_microphone
                            });

                            break;

                        case AlveMex.Data.DropcamAttribute.PublicShareUrl:

                            nestClient.Variables.Add(new AlveMex.Data.NestClientVariable()
                            {
                                Name = variable.Name,
                                Id = id,
                                Attribute = AlveMex.Data.NestClientAttribute.share_url
                            });

                            break;
                    }
                }

                AlveMex.Data.Devices.Current.Sources.Remove(dropcam);
            }

            // Thermostats go onto the same per-user NestClient, reusing one already created for a
            // Dropcam with the same user name.
            foreach (var nestThermostat in AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.NestThermostat>().ToArray())
            {
                if (!nestClients.TryGetValue(nestThermostat.UserName, out var nestClient))
                {
                    nestClient = new AlveMex.Data.NestClient();
                    nestClient.Name = "Nest (" + nestThermostat.UserName + ")";
                    nestClient.Email = nestThermostat.UserName;
                    nestClient.Variables = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.BaseDeviceVariable>();
                    nestClient.Devices = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.Device>();

                    nestClients.Add(nestThermostat.UserName, nestClient);

                    AlveMex.Data.Devices.Current.Sources.Add(nestClient);
                }

                // The away attribute is addressed by structure and every other attribute by
                // device. Example: Structure "s1" and SerialNumber "42" give "structure.s1" and
                // "device.42".
                var structureId = "structure." + nestThermostat.Structure;
                var deviceId = "device." + nestThermostat.SerialNumber;
                // The mode, cooling and heating lookups find the legacy variables whose names the
                // leaf mapping below will refer to. The cast assumes every thermostat variable is
                // a NestThermostatVariable.
                var modeVariable = nestThermostat.Variables.Where(candidate => ((AlveMex.Data.NestThermostatVariable) candidate).Attribute == AlveMex.Data.NestThermostatAttribute.hvac_mode).FirstOrDefault();
                
                // A thermostat with no hvac_mode variable gets a new one on the client, so the
                // leaf mapping still has a mode variable to name. Example: for thermostat "Hall",
                // NameGenerator builds the name from "Hall Hvacmode".
                if (modeVariable == null)
                {
                    modeVariable = new AlveMex.Data.NestClientVariable()
                    {
                        Name = AlveMex.AutoGen.NameGenerator.Generate(nestThermostat.Name + " Hvacmode"),
                        Id = deviceId,
                        Attribute = AlveMex.Data.NestClientAttribute.hvac_mode
                    };

                    nestClient.Variables.Add(modeVariable);
                }

                // Either target_temperature_high_f or target_temperature_high_c counts as the
                // cooling setpoint, whichever comes first in the list.
                var coolingVariable = nestThermostat.Variables.Where(candidate => ((AlveMex.Data.NestThermostatVariable) candidate).Attribute == AlveMex.Data.NestThermostatAttribute.target_temperature_high_f || ((AlveMex.Data.NestThermostatVariable) candidate).Attribute == AlveMex.Data.NestThermostatAttribute.target_temperature_high_c).FirstOrDefault();
                
                if (coolingVariable == null)
                {
                    coolingVariable = new AlveMex.Data.NestClientVariable()
                    {
                        Name = AlveMex.AutoGen.NameGenerator.Generate(nestThermostat.Name + " Coolingsetpoint"),
                        Id = deviceId,
                        Attribute = AlveMex.Data.NestClientAttribute.cooling_setpoint
                    };

                    nestClient.Variables.Add(coolingVariable);
                }

                var heatingVariable = nestThermostat.Variables.Where(candidate => ((AlveMex.Data.NestThermostatVariable) candidate).Attribute == AlveMex.Data.NestThermostatAttribute.target_temperature_low_f || ((AlveMex.Data.NestThermostatVariable) candidate).Attribute == AlveMex.Data.NestThermostatAttribute.target_temperature_low_c).FirstOrDefault();
                
                if (heatingVariable == null)
                {
                    heatingVariable = new AlveMex.Data.NestClientVariable()
                    {
                        Name = AlveMex.AutoGen.NameGenerator.Generate(nestThermostat.Name + " Heatingsetpoint"),
                        Id = deviceId,
                        Attribute = AlveMex.Data.NestClientAttribute.heating_setpoint
                    };

                    nestClient.Variables.Add(heatingVariable);
                }

                // A legacy variable found by the lookups above is converted here under its own
                // name. The names stored in the leaf mapping therefore match real variables on the
                // client.
                foreach (AlveMex.Data.NestThermostatVariable thermostatVariable in nestThermostat.Variables)
                {
                    switch (thermostatVariable.Attribute)
                    {
                        // is_online and is_connected both become is_online.
                        case AlveMex.Data.NestThermostatAttribute.is_online:
                        case AlveMex.Data.NestThermostatAttribute.is_connected:

                            nestClient.Variables.Add(new AlveMex.Data.NestClientVariable()
                            {
                                Name = thermostatVariable.Name,
                                Id = deviceId,
                                Attribute = AlveMex.Data.NestClientAttribute.is_online
                            });

                            break;

                        // away is the only attribute addressed by structureId rather than
                        // deviceId.
                        case AlveMex.Data.NestThermostatAttribute.away:

                            nestClient.Variables.Add(new AlveMex.Data.NestClientVariable()
                            {
                                Name = thermostatVariable.Name,
                                Id = structureId,
                                Attribute = AlveMex.Data.NestClientAttribute.away
                            });

                            break;

                        case AlveMex.Data.NestThermostatAttribute.hvac_mode:

                            nestClient.Variables.Add(new AlveMex.Data.NestClientVariable()
                            {
                                Name = thermostatVariable.Name,
                                Id = deviceId,
                                Attribute = AlveMex.Data.NestClientAttribute.hvac_mode
                            });

                            break;

                        // Only ambient_temperature_c becomes temperature. Attributes with no case
                        // in this switch are dropped.
                        case AlveMex.Data.NestThermostatAttribute.ambient_temperature_c:

                            nestClient.Variables.Add(new AlveMex.Data.NestClientVariable()
                            {
                                Name = thermostatVariable.Name,
                                Id = deviceId,
                                Attribute = AlveMex.Data.NestClientAttribute.temperature
                            });

                            break;

                        case AlveMex.Data.NestThermostatAttribute.hvac_state:

                            nestClient.Variables.Add(new AlveMex.Data.NestClientVariable()
                            {
                                Name = thermostatVariable.Name,
                                Id = deviceId,
                                Attribute = AlveMex.Data.NestClientAttribute.hvac_state
                            });

                            break;

                        // Leaf status has no direct NestClient attribute. It becomes a virtual
                        // variable whose MappingVariable is the mode variable's name, with "cool"
                        // linked to the cooling variable's name and "heat" to the heating
                        // variable's name.
                        case AlveMex.Data.NestThermostatAttribute.leaf_color_status:
                        case AlveMex.Data.NestThermostatAttribute.has_green_leaf_color_status:

                            AlveMex.Data.VirtualDeviceVariable virtualDeviceVariable = new AlveMex.Data.VirtualDeviceVariable();

                            virtualDeviceVariable.Name = thermostatVariable.Name;
                            virtualDeviceVariable.MappingVariable = modeVariable.Name;

                            virtualDeviceVariable.VariableMappings = new System.Collections.ObjectModel.ObservableCollection<AlveMex.Data.VariableMapping>();
                            virtualDeviceVariable.VariableMappings.Add(new AlveMex.Data.VariableMapping
                            {
                                Value = "cool",
                                VariableName = coolingVariable.Name
                            });
                            virtualDeviceVariable.VariableMappings.Add(new AlveMex.Data.VariableMapping
                            {
                                Value = "heat",
                                VariableName = heatingVariable.Name
                            });

                            // Goes into virtualVariables, so it ends up on the VirtualDevice
                            // rather than on the NestClient.
                            virtualVariables.Add(virtualDeviceVariable);
                            
                            break;

                        case AlveMex.Data.NestThermostatAttribute.target_temperature_high_c:
                        case AlveMex.Data.NestThermostatAttribute.target_temperature_high_f:

                            nestClient.Variables.Add(new AlveMex.Data.NestClientVariable()
                            {
                                Name = thermostatVariable.Name,
                                Id = deviceId,
                                Attribute = AlveMex.Data.NestClientAttribute.cooling_setpoint
                            });

                            break;

                        case AlveMex.Data.NestThermostatAttribute.target_temperature_low_c:
                        case AlveMex.Data.NestThermostatAttribute.target_temperature_low_f:

                            nestClient.Variables.Add(new AlveMex.Data.NestClientVariable()
                            {
                                Name = thermostatVariable.Name,
                                Id = deviceId,
                                Attribute = AlveMex.Data.NestClientAttribute.heating_setpoint
                            });

                            break;
                    }
                }

                AlveMex.Data.Devices.Current.Sources.Remove(nestThermostat);
            }
            
            // Nothing is created when no variables were collected. Otherwise the first existing
            // VirtualDevice is reused, or a new one named "Virtual Device" is added.
            if (virtualVariables.Count > 0)
            {
                var virtualDevice = AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.VirtualDevice>().FirstOrDefault();

                if (virtualDevice == null)
                {
                    virtualDevice = new AlveMex.Data.VirtualDevice();
                    virtualDevice.Name = "Virtual Device";
                    virtualDevice.Variables = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.BaseDeviceVariable>();

                    AlveMex.Data.Devices.Current.Sources.Add(virtualDevice);
                }

                // Appended after any variables the reused VirtualDevice already has.
                virtualDevice.Variables.AddRange(virtualVariables);
            }
            
            App.Current.Manager.SaveDevicesFileForNormal();
        }
    }

    /// <summary>
    /// Rooms run before Pages because MigrateRooms starts Groups.Current from LoadDefault, while
    /// MigratePages adds device groups to it and saves the rooms file. Pages run before Devices
    /// because MigratePages reads tile templates and devices from the legacy sources. There is no
    /// error handling here, so an exception in one step stops the steps after it.
    /// </summary>
    public static void MigrateAll(string directory)
    {
        LegacyMigration.MigrateDesignerSettings(directory);
        LegacyMigration.MigrateRooms(directory);
        LegacyMigration.MigrateShortcuts(directory);
        LegacyMigration.MigratePages(directory);
        LegacyMigration.MigrateDevices(directory);
    }
    
    /// <summary>
    /// Applies a fixed sequence of ordinal, case-sensitive substring replacements that rename
    /// legacy script calls and members. Each Replace works on the output of the previous one, so a
    /// rule inserted earlier could rewrite text that a later rule expects. Matches anywhere in the
    /// text are replaced, including inside string literals.
    /// </summary>
    static string MigrateScript(string script)
    {
        // Only the call name changes and the arguments stay. Example: App.GetVariableValue("x")
        // becomes App.GetDeviceAttribute("x").
        script = script.Replace("App.GetVariableValue", "App.GetDeviceAttribute");
        script = script.Replace("App.SetVariableValue", "App.SetDeviceAttribute");
        // The "App." prefix is dropped here, so App.Delay(500) becomes sleep(500).
        script = script.Replace("App.Delay", "sleep");
        // The replacement depends on the app edition. In AlveMex itself, scripts go to the
        // settings page. In the other editions they go to the login page.
        script = script.Replace("App.GoToSettingsPage", AlveMex.App.App.Current.Manager.AppName == AlveMex.App.AppName.AlveMex ? "App.GoToSettings" : "App.Login");
        script = script.Replace("App.EditDevices", "App.GoToSettings");
        script = script.Replace("App.GoToLoginPage", "App.Login");
        script = script.Replace("App.OpenAlexaVoiceService", "App.OpenAlexa");
        script = script.Replace("CurrentPage.Name", "CurrentPage.Title");
        // Matches the name only where a closing quote follows, so a quoted "Tv.Sources" becomes
        // "Tv.MediaBrowser". This matches the MediaSources rename applied to device capabilities
        // in MigrateDevices.
        script = script.Replace(".Sources\"", ".MediaBrowser\"");
        script = script.Replace(".Events\"", ".Events\"");
        // The pattern is written with &quot; because page scripts are still raw XAML text at this
        // point. It retargets the push to the tabbed page created in MigratePages.
        script = script.Replace("App.PushPage(&quot;Lights_Color&quot;)", "App.PushPage(&quot;LightColorAndTemperature.xaml&quot;)");
        
        return script;
    }
    
    /// <summary>
    /// Finds the control named DetailsButton and the Panel that directly holds it. A ScrollViewer
    /// is searched through its Content, but a Panel only one level deep. Any other control, or
    /// null, yields null.
    /// </summary>
    static Tuple<AlveMex.Data.Panel, AlveMex.Data.BaseControl1> FindDetailsButton(AlveMex.Data.BaseControl1 control)
    {
        if (control is AlveMex.Data.Panel panel)
        {
            foreach (AlveMex.Data.BaseControl1 child in panel.Items)
            {
                // The first child with that name is returned; any later child with the same name
                // stays in place.
                if (child.Name == "DetailsButton")
                {
                    return new Tuple<AlveMex.Data.Panel, AlveMex.Data.BaseControl1>(panel, child);
                }
            }
        }
        else if (control is AlveMex.Data.ScrollViewer scrollViewer)
        {
            return LegacyMigration.FindDetailsButton(scrollViewer.Content);
        }

        return null;
    }

    /// <summary>
    /// Rewrites every page file listed in the project and builds the new navigation structure. Tile
    /// pages are converted first, so their design sizes reach the layout builder before content
    /// pages are built. It then creates page folders, tabbed pages for groups and light pages, the
    /// navigation page in MainPage.xaml, the resource dictionary and device groups, and saves the
    /// rooms and page reference files.
    /// </summary>
    static void MigratePages(string directory)
    {
        // Filled while tile pages are converted, mapping a file name to its (width, height) design
        // size. It is handed to layoutBuilder.SetTileSizes before any content page is created.
        var designSizes = new Dictionary<string, Tuple<double, double>>();

        AlveMex.Data.PageReferences.LoadDefault();

        var project = AlveMex.Data.Project.Current;
        // Read from the legacy device sources, because MigrateDevices runs after this step.
        var devices = AlveMex.Data.Devices.Current.Sources.SelectMany(source => source.Devices).ToArray();
        // Distinct TileTemplate file names. A page whose file name equals one of them is treated
        // as a tile.
        var tileTemplates = devices.Select(device => device.TileTemplate).Distinct().ToArray();

        double dpiX;
        double dpiY;

        // On WPF a fixed 144 is used for both axes; on other platforms the manager supplies both
        // values. They are passed to PageLayoutBuilder.
        if (Xamarin.Forms.Device.RuntimePlatform == "WPF")
        {
            dpiX = 144;
            dpiY = 144;
        }
        else
        {
            dpiX = App.Current.Manager.GetDpiX();
            dpiY = App.Current.Manager.GetDpiY();
        }

        var pagesDirectory = System.IO.Path.Combine(directory, "Pages");
        
        // A legacy page named MainPage.xaml, compared case-insensitively, has to be renamed
        // because MainPage.xaml is overwritten later by the new navigation page. The query is
        // lazy, so Any and the loop below each evaluate it separately.
        var mainPageLinks = project.PageGroups.SelectMany(pageGroup => pageGroup.Pages).Where(link => link.FileName.ToLower() == "MainPage.xaml".ToLower());

        if (mainPageLinks.Any())
        {
            // The new name comes from NameGenerator with "MainPage" as the base and a check that
            // no .xaml file of that name exists yet. Every matching link is then pointed at it.
            var newFileName = AlveMex.AutoGen.NameGenerator.Generate("MainPage.xaml".Replace(".xaml", ""), name => !File.Exists(Path.Combine(pagesDirectory, name + ".xaml"))) + ".xaml";

            // File.Move throws if the target exists, which the name check above avoids.
            File.Move(Path.Combine(pagesDirectory, "MainPage.xaml"), Path.Combine(pagesDirectory, newFileName));

            foreach (var link in mainPageLinks)
            {
                link.FileName = newFileName;
            }
        }
        
        // Taken after the rename, so these links already carry the new file name.
        var links = project.PageGroups.SelectMany(pageGroup => pageGroup.Pages).ToArray();
        var layoutBuilder = new PageLayoutBuilder(dpiX, dpiY);
        // A page counts as a tile if its file name equals a device's TileTemplate or contains
        // "Tile", compared case-sensitively. Every other link is a content page.
        var tileLinks = links.Where(link => tileTemplates.Contains(link.FileName) || link.FileName.Contains("Tile"));
        var contentLinks = links.Except(tileLinks).ToList();

        foreach (AlveMex.Data.PageLink link in tileLinks)
        {
            var path = System.IO.Path.Combine(pagesDirectory, link.FileName);
            // The whole file text goes through MigrateScript before parsing, not only script
            // attributes.
            var text = LegacyMigration.MigrateScript(File.ReadAllText(path));

            using (var stringReader = new StringReader(text))
            {
                using (XmlReader reader = XmlReader.Create(stringReader))
                {
                    // MoveToContent moves to the root element, and the namespace of that element
                    // chooses the serializer: the namespace checked here selects AlveMexPage, and
                    // anything else selects SystemPage. Both results are cast to PageControl.
                    reader.MoveToContent();

                    XmlSerializer serializer;

                    if (reader.NamespaceURI == "http://schemas.thealvemex.com/winfx/2015/xaml")
                    {
                        serializer = new XmlSerializer(typeof(AlveMex.Data.Legacy.AlveMexPage));
                    }
                    else
                    {
                        serializer = new XmlSerializer(typeof(AlveMex.Data.Legacy.SystemPage));
                    }

                    AlveMex.Data.Legacy.PageControl legacyPage = (AlveMex.Data.Legacy.PageControl) serializer.Deserialize(reader);
                    var tilePage = new AlveMex.Data.AlveMexTilePage();

                    // Starts as an empty list, so the event triggers and the details trigger below
                    // can be added to it.
                    tilePage.Triggers = new List<AlveMex.Data.TriggerBase>();
                    tilePage.FontFamily = project.FontFamily;
                    tilePage.Content = layoutBuilder.CreateContent(legacyPage);
                    tilePage.Padding = layoutBuilder.ConvertThickness(legacyPage.Padding);

                    // The size is stored under the link's file name and also written onto the page
                    // as strings.
                    Tuple<double, double> designSize = layoutBuilder.GetDesignSize(legacyPage);

                    designSizes[link.FileName] = designSize;
                    tilePage.DesignWidth = AlveMex.App.XamlConverters.ConvertDoubleToString(designSize.Item1);
                    tilePage.DesignHeight = AlveMex.App.XamlConverters.ConvertDoubleToString(designSize.Item2);

                    // Appearing and Disappearing scripts become Loaded and Unloaded event triggers
                    // with a ScriptAction. Empty scripts add no trigger.
                    if (!String.IsNullOrEmpty(legacyPage.Appearing))
                    {
                        AlveMex.AutoGen.DataExtensions.AddEventTrigger(tilePage.Triggers, "Loaded", new AlveMex.Data.ScriptAction() {Script = legacyPage.Appearing});
                    }

                    if (!String.IsNullOrEmpty(legacyPage.Disappearing))
                    {
                        AlveMex.AutoGen.DataExtensions.AddEventTrigger(tilePage.Triggers, "Unloaded", new AlveMex.Data.ScriptAction() {Script = legacyPage.Disappearing});
                    }

                    // Searched in the converted content, not in the legacy page. When found, the
                    // button is removed and the whole tile gets a Clicked trigger that calls
                    // OpenDetails on the target named Tile.
                    Tuple<AlveMex.Data.Panel, AlveMex.Data.BaseControl1> detailsButton = LegacyMigration.FindDetailsButton(tilePage.Content);

                    if (detailsButton != null)
                    {
                        // Removal goes through the panel returned with the button, because the
                        // button can sit inside a ScrollViewer's content rather than at the top of
                        // the page.
                        detailsButton.Item1.Items.Remove(detailsButton.Item2);

                        if (tilePage.Triggers == null)
                        {
                            tilePage.Triggers = new List<AlveMex.Data.TriggerBase>();
                        }

                        AlveMex.Data.EventTrigger clickTrigger = new AlveMex.Data.EventTrigger();

                        clickTrigger.Event = "Clicked";
                        clickTrigger.Actions = new List<AlveMex.Data.ActionBase>();

                        clickTrigger.Actions.Add(new AlveMex.Data.MethodAction()
                        {
                            TargetName = "Tile",
                            Method = "OpenDetails"
                        });

                        tilePage.Triggers.Add(clickTrigger);
                    }

                    XmlSerializer tileSerializer = new XmlSerializer(typeof(AlveMex.Data.AlveMexTilePage));

                    // Overwrites the legacy file at the same path with the new tile page.
                    AlveMex.App.PageCreator.SavePage(tileSerializer, path, tilePage);
                }
            }
        }

        // Hands the collected tile sizes and the legacy device list to the builder. This has to
        // happen after the tile loop and before any content page is created.
        layoutBuilder.SetTileSizes(designSizes);
        layoutBuilder.SetDevices(devices);

        foreach (AlveMex.Data.PageLink link in contentLinks)
        {
            var path = System.IO.Path.Combine(pagesDirectory, link.FileName);
            var text = LegacyMigration.MigrateScript(File.ReadAllText(path));

            using (var stringReader = new StringReader(text))
            {
                using (XmlReader reader = XmlReader.Create(stringReader))
                {
                    reader.MoveToContent();

                    XmlSerializer serializer;

                    if (reader.NamespaceURI == "http://schemas.thealvemex.com/winfx/2015/xaml")
                    {
                        serializer = new XmlSerializer(typeof(AlveMex.Data.Legacy.AlveMexPage));
                    }
                    else
                    {
                        serializer = new XmlSerializer(typeof(AlveMex.Data.Legacy.SystemPage));
                    }

                    AlveMex.Data.Legacy.PageControl legacyPage = (AlveMex.Data.Legacy.PageControl)serializer.Deserialize(reader);
                    var contentPage = new AlveMex.Data.AlveMexContentPage();

                    contentPage.Triggers = new List<AlveMex.Data.TriggerBase>();
                    contentPage.FontFamily = project.FontFamily;
                    contentPage.Content = layoutBuilder.CreateContent(legacyPage);
                    contentPage.Padding = layoutBuilder.ConvertThickness(legacyPage.Padding);

                    if (!String.IsNullOrEmpty(legacyPage.Appearing))
                    {
                        AlveMex.AutoGen.DataExtensions.AddEventTrigger(contentPage.Triggers, "Loaded", new AlveMex.Data.ScriptAction() {Script = legacyPage.Appearing});
                    }

                    if (!String.IsNullOrEmpty(legacyPage.Disappearing))
                    {
                        AlveMex.AutoGen.DataExtensions.AddEventTrigger(contentPage.Triggers, "Unloaded", new AlveMex.Data.ScriptAction() {Script = legacyPage.Disappearing});
                    }

                    // Every content page gets a Refresh app bar button, whose Clicked trigger
                    // calls Refresh on the target named App.
                    contentPage.PrimaryCommands = new System.Collections.ObjectModel.ObservableCollection<AlveMex.Data.AppBarButton>();

                    AlveMex.Data.AppBarButton refreshButton = new AlveMex.Data.AppBarButton()
                    {
                        Text = "Refresh",
                        Icon = AlveMex.Data.FontSymbol.Refresh.ToString()
                    };

                    refreshButton.Triggers = new List<AlveMex.Data.TriggerBase>();

                    AlveMex.AutoGen.DataExtensions.AddEventTrigger(refreshButton.Triggers, "Clicked", new AlveMex.Data.MethodAction()
                    {
                        TargetName = "App",
                        Method = "Refresh"
                    });

                    // The title is the link's name, unless the link belongs to a visible group
                    // with exactly one page; then the group title is used. Example: a visible
                    // group titled "Kitchen" holding one page gives that page the title "Kitchen".
                    var title = link.Name;
                    // The group is found by link reference, so the first group that contains this
                    // same PageLink object is used.
                    var parentGroup = project.PageGroups.Where(pageGroup => pageGroup.Pages.Contains(link)).FirstOrDefault();

                    if (parentGroup != null)
                    {
                        if (parentGroup.Pages.Count == 1 && !parentGroup.Hidden)
                        {
                            title = parentGroup.Title;
                        }
                    }

                    contentPage.PrimaryCommands.Add(refreshButton);

                    contentPage.Title = title;

                    XmlSerializer contentSerializer = new XmlSerializer(typeof(AlveMex.Data.AlveMexContentPage));

                    AlveMex.App.PageCreator.SavePage(contentSerializer, path, contentPage);
                }
            }
        }

        // Creates one PageFolder per group, hidden groups included. Each folder is named after its
        // group and lists the group's pages in order. Tabbed pages made later are inserted into
        // these folders or placed beside them.
        foreach (AlveMex.Data.PageGroup pageGroup in project.PageGroups)
        {
            var folder = new AlveMex.Data.PageFolder();

            folder.Name = pageGroup.Name;
            folder.Pages = new System.Collections.ObjectModel.ObservableCollection<AlveMex.Data.PageReferenceBase>();

            foreach (AlveMex.Data.PageLink link in pageGroup.Pages)
            {
                folder.Pages.Add(new AlveMex.Data.PageReference
                {
                    FileName = link.FileName
                });
            }

            AlveMex.Data.PageReferences.Current.References.Add(folder);
        }

        var tabbedPageSerializer = new XmlSerializer(typeof(AlveMex.Data.TabbedPage));
        var visibleGroups = project.PageGroups.Where(pageGroup => !pageGroup.Hidden).ToArray();

        // Names already present in Pages, plus MainPage.xaml, which stays reserved even though the
        // old file was moved away. The list grows as pages are saved, and isUnusedName reads it
        // through the closure, so later generated names avoid earlier ones.
        var existingFiles = System.IO.Directory.GetFiles(pagesDirectory).Select(file => System.IO.Path.GetFileName(file)).ToList();
        existingFiles.Add("MainPage.xaml");

        // Compares name + ".xaml" case-insensitively. Example: while "Home.xaml" exists, "home" is
        // rejected.
        var isUnusedName = new Func<string, bool>(name => !existingFiles.Any(file => file.ToLower() == name.ToLower() + ".xaml"));
        AlveMex.Data.NavigationPage navigationPage = new AlveMex.Data.NavigationPage();

        navigationPage.MenuItems = new System.Collections.ObjectModel.ObservableCollection<AlveMex.Data.NavigationItem>();

        // The two hide flags are inverted into BarVisible values, while UseSafeArea maps directly.
        navigationPage.IsAppBarVisible = project.HideTitleBar ? AlveMex.Data.BarVisible.False : AlveMex.Data.BarVisible.True;
        navigationPage.IsStatusBarVisible = project.HideStatusBar ? AlveMex.Data.BarVisible.False : AlveMex.Data.BarVisible.True;
        navigationPage.IsSafeAreaEnabled = project.UseSafeArea ? AlveMex.Data.BarVisible.True : AlveMex.Data.BarVisible.False;
        navigationPage.IsGroupsVisible = AlveMex.Data.BooleanEnum.True;

        System.Collections.ObjectModel.ObservableCollection<AlveMex.Data.Tab> homeTabs = null;

        // A home page with bottom tabs is built only on iOS, or on WPF when the design platform is
        // macOS. In both cases the navigation bar must not be hidden and more than one group must
        // be visible. Otherwise the groups go straight into the navigation menu.
        if (((Xamarin.Forms.Device.RuntimePlatform == "iOS") || ((Xamarin.Forms.Device.RuntimePlatform == "WPF") && (project.DesignPlatform == AlveMex.Data.MobileOS.macOS))) && (project.HideNavigationBar == false) & (visibleGroups.Length > 1))
        {
            homeTabs = new System.Collections.ObjectModel.ObservableCollection<AlveMex.Data.Tab>();
        }

        // A group named Lights_Color gets a two-tab page with fixed file names for the color and
        // temperature pages.
        var lightColorGroup = project.PageGroups.Where(pageGroup => pageGroup.Name == "Lights_Color").FirstOrDefault();

        if (lightColorGroup != null)
        {
            var lightColorFileName = "LightColorAndTemperature.xaml";
            var lightColorPage = new AlveMex.Data.TabbedPage();

            lightColorPage.Title = "Light Color";
            lightColorPage.Tabs = new System.Collections.ObjectModel.ObservableCollection<AlveMex.Data.Tab>();
            lightColorPage.TabBarPlacement = AlveMex.Data.TabBarPlacement.Top;

            lightColorPage.Tabs.Add(new AlveMex.Data.Tab
            {
                Title = "Color",
                Page = "LightColor.xaml"
            });

            lightColorPage.Tabs.Add(new AlveMex.Data.Tab
            {
                Title = "Temperature",
                Page = "LightTemperature.xaml"
            });

            // Added to existingFiles and to the top-level references rather than to a folder.
            AlveMex.App.PageCreator.SavePage(tabbedPageSerializer, System.IO.Path.Combine(pagesDirectory, lightColorFileName), lightColorPage);

            existingFiles.Add(lightColorFileName);

            AlveMex.Data.PageReferences.Current.References.Add(new AlveMex.Data.PageReference
            {
                FileName = lightColorFileName
            });
        }

        // Each hidden group whose name starts with Lights_Group gets a tabbed page with one tab
        // per page. The page is named after the group itself, and that name is not passed through
        // isUnusedName.
        foreach (var lightGroup in project.PageGroups.Where(pageGroup => pageGroup.Hidden && pageGroup.Name != null && pageGroup.Name.StartsWith("Lights_Group")))
        {
            var groupTitle = lightGroup.Title;
            var groupFileName = lightGroup.Name + ".xaml";

            var groupPage = new AlveMex.Data.TabbedPage();

            groupPage.Title = groupTitle;
            groupPage.Tabs = new System.Collections.ObjectModel.ObservableCollection<AlveMex.Data.Tab>();
            groupPage.TabBarPlacement = AlveMex.Data.TabBarPlacement.Top;

            foreach (var link in lightGroup.Pages)
            {
                groupPage.Tabs.Add(new AlveMex.Data.Tab
                {
                    Title = link.Name,
                    Page = link.FileName
                });
            }

            AlveMex.App.PageCreator.SavePage(tabbedPageSerializer, System.IO.Path.Combine(pagesDirectory, groupFileName), groupPage);

            existingFiles.Add(groupFileName);

            AlveMex.Data.PageReferences.Current.References.Add(new AlveMex.Data.PageReference
            {
                FileName = groupFileName
            });
        }

        // Holds the page each visible group opens: its only page, or a generated tabbed page when
        // the group has more than one.
        string fileName = null;

        foreach (AlveMex.Data.PageGroup visibleGroup in visibleGroups)
        {
            if (visibleGroup.Pages.Count == 1)
            {
                fileName = visibleGroup.Pages[0].FileName;
            }
            else if (visibleGroup.Pages.Count > 1)
            {
                var groupTitle = visibleGroup.Title;

                // Example: the title "Living" gives a name that NameGenerator builds from "Living"
                // with no matching .xaml file, and then ".xaml" is appended.
                fileName = AlveMex.AutoGen.NameGenerator.Generate(groupTitle, isUnusedName) + ".xaml";

                var groupPage = new AlveMex.Data.TabbedPage();

                groupPage.Title = groupTitle;
                groupPage.Tabs = new System.Collections.ObjectModel.ObservableCollection<AlveMex.Data.Tab>();
                groupPage.TabBarPlacement = AlveMex.Data.TabBarPlacement.Top;

                foreach (AlveMex.Data.PageLink link in visibleGroup.Pages)
                {
                    groupPage.Tabs.Add(new AlveMex.Data.Tab
                    {
                        Title = link.Name,
                        Page = link.FileName
                    });
                }

                // The folder made above for this group has the group's Name. The tab page is
                // placed first in that folder.
                var folder = AlveMex.Data.PageReferences.Current.References.OfType<AlveMex.Data.PageFolder>().Where(pageFolder => pageFolder.Name == visibleGroup.Name).FirstOrDefault();

                // When no folder has the group's name, the tabbed page is still saved but no
                // folder refers to it.
                if (folder != null)
                {
                    folder.Pages.Insert(0, new AlveMex.Data.PageReference
                    {
                        FileName = fileName
                    });
                }

                AlveMex.App.PageCreator.SavePage(tabbedPageSerializer, System.IO.Path.Combine(pagesDirectory, fileName), groupPage);

                existingFiles.Add(fileName);
            }

            // With homeTabs, each group becomes a tab of the home page; otherwise it becomes a
            // navigation menu item. Title and icon come from the group in both cases.
            if (homeTabs != null)
            {
                homeTabs.Add(new AlveMex.Data.Tab
                {
                    Title = visibleGroup.Title,
                    Icon = visibleGroup.ImageName,
                    Page = fileName
                });
            }
            else
            {
                navigationPage.MenuItems.Add(new AlveMex.Data.NavigationItem
                {
                    Title = visibleGroup.Title,
                    Icon = visibleGroup.ImageName,
                    Page = fileName
                });
            }
        }

        // The home page is saved under a generated name, listed first in the references, and
        // becomes the only item in the navigation menu, because no group items were added to the
        // menu in this mode.
        if (homeTabs != null)
        {
            var homePage = new AlveMex.Data.TabbedPage();

            homePage.Title = "Home";
            homePage.Tabs = homeTabs;
            homePage.TabBarPlacement = AlveMex.Data.TabBarPlacement.Bottom;

            // Generated after all group pages are saved, so the name avoids theirs as well.
            var homeFileName = AlveMex.AutoGen.NameGenerator.Generate("Home", isUnusedName) + ".xaml";
            
            AlveMex.Data.PageReferences.Current.References.Insert(0, new AlveMex.Data.PageReference
            {
                FileName = homeFileName
            });

            AlveMex.App.PageCreator.SavePage(tabbedPageSerializer, System.IO.Path.Combine(pagesDirectory, homeFileName), homePage);

            navigationPage.MenuItems.Add(new AlveMex.Data.NavigationItem
            {
                Title = "Home",
                Icon = "Home",
                Page = homeFileName
            });

            existingFiles.Add(homeFileName);
        }

        // Inserted at index 0 after Home, so MainPage.xaml ends up first and Home second.
        AlveMex.Data.PageReferences.Current.References.Insert(0, new AlveMex.Data.PageReference
        {
            FileName = "MainPage.xaml"
        });

        var navigationSerializer = new XmlSerializer(typeof(AlveMex.Data.NavigationPage));
        var resourceSerializer = new XmlSerializer(typeof(AlveMex.Data.ResourceDictionary));

        // The new navigation page takes the MainPage.xaml name, replacing the file that was
        // renamed away at the start.
        AlveMex.App.PageCreator.SavePage(navigationSerializer, System.IO.Path.Combine(pagesDirectory, "MainPage.xaml"), navigationPage);
        // The brushes the layout builder gathered during conversion are added to the default
        // resources, which are saved in the project directory rather than in Pages.
        AlveMex.Data.ResourceDictionary.LoadDefault();
        
        foreach (AlveMex.Data.SolidColorBrush brush in layoutBuilder.GetBrushes())
        {
            AlveMex.Data.ResourceDictionary.Current.Resources.Add(brush);
        }

        AlveMex.App.PageCreator.SavePage(resourceSerializer, System.IO.Path.Combine(directory, "Resources.xaml"), AlveMex.Data.ResourceDictionary.Current);
        
        // Device groups produced by the layout builder are added as one collection only when there
        // are any. The rooms that MigrateRooms added to Groups.Current are saved by the same
        // SaveRoomsFileForNormal call below.
        AlveMex.Data.GroupCollection groupCollection = layoutBuilder.GetDeviceGroups();

        if (groupCollection.Groups.Count > 0)
        {
            AlveMex.Data.Groups.Current.Collections.Add(groupCollection);
        }
        
        App.Current.Manager.SaveRoomsFileForNormal();
        // Saves the page references built above.
        App.Current.Manager.SavePagesFile(directory);
    }

    /// <summary>
    /// Starts Groups.Current from defaults. If Rooms.xml exists, each room group becomes a
    /// GroupCollection and each room a Group whose devices are looked up by name. Nothing is saved
    /// here; MigratePages writes the rooms file later.
    /// </summary>
    static void MigrateRooms(string directory)
    {
        AlveMex.Data.Groups.LoadDefault();

        var roomsPath = Path.Combine(directory, "Rooms.xml");

        if (File.Exists(roomsPath))
        {
            try
            {
                using (var stream = File.OpenRead(roomsPath))
                {
                    AlveMex.Data.Rooms.Load(stream);
                    
                    foreach (var roomGroup in AlveMex.Data.Rooms.Current.Groups)
                    {
                        var collection = new AlveMex.Data.GroupCollection();

                        collection.Name = roomGroup.Name;
                        // Collections always get the Home icon and rooms the WindowMinimize icon,
                        // whatever the legacy data holds.
                        collection.Icon = AlveMex.Data.FontSymbol.Home.ToString();
                        collection.DisplayName = roomGroup.Name;
                        collection.Groups = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.Group>();

                        foreach (var room in roomGroup.Rooms)
                        {
                            var group = new AlveMex.Data.Group();

                            group.Name = room.Name;
                            group.DisplayName = room.Name;
                            group.Icon = AlveMex.Data.FontSymbol.WindowMinimize.ToString();
                            group.Devices = new AlveMex.Data.ExtendedObservableCollection<AlveMex.Data.GroupDevice>();

                            foreach (var roomDevice in room.Devices)
                            {
                                var groupDevice = new AlveMex.Data.GroupDevice();

                                groupDevice.DeviceName = roomDevice.DeviceName;
                                // GetDevice resolves the name against the current devices, which
                                // are still the legacy sources at this point. DeviceName is kept
                                // alongside the resolved device.
                                groupDevice.Device = AlveMex.Data.Devices.GetDevice(roomDevice.DeviceName);

                                group.Devices.Add(groupDevice);
                            }

                            collection.Groups.Add(group);
                        }

                        AlveMex.Data.Groups.Current.Collections.Add(collection);
                    }
                }

                // Deleted only after the using block has closed the stream and every room group
                // has been added.
                File.Delete(roomsPath);
            }
            catch
            {
                // Any failure while reading or converting ends the step without rethrowing.
                // Rooms.xml stays on disk, and collections added before the failure remain in
                // Groups.Current.
                return;
            }
        }
    }
}
