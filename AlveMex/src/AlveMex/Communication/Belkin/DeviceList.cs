using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AlveMex.Communication.Belkin
{
/// <summary>
/// Holds the paired devices and the device groups read from one bridge listing; both lists start
/// empty and are filled only by Parse.
/// </summary>
internal sealed class DeviceList
{
    private List<DeviceInfo> devices;

    private List<ItemContainer> groups;

    internal DeviceList()
    {
        this.SetDevices(new List<DeviceInfo>());
        this.SetGroups(new List<ItemContainer>());
    }

    internal List<DeviceInfo> GetDevices()
    {
        return this.devices;
    }

    internal void SetDevices(List<DeviceInfo> value)
    {
        this.devices = value;
    }

    internal List<ItemContainer> GetGroups()
    {
        return this.groups;
    }

    internal void SetGroups(List<ItemContainer> value)
    {
        this.groups = value;
    }

    internal static DeviceList Parse(string xml)
    {
        DeviceList deviceList = new DeviceList();
        // Only the first DeviceList whose DeviceListType is "Paired" is used; if none exists this
        // yields null and the next line throws.
        XElement pairedList = XDocument.Parse(xml).Element("DeviceLists").Elements("DeviceList").Where((XElement list) => list.Element("DeviceListType") != null && list.Element("DeviceListType").Value == "Paired").FirstOrDefault<XElement>();
        // A missing DeviceInfos or GroupInfos section leaves that list empty rather than failing.
        XElement deviceInfos = pairedList.Element("DeviceInfos");
        if (deviceInfos != null)
        {
            foreach (XElement deviceInfo in deviceInfos.Elements("DeviceInfo"))
            {
                DeviceInfo device = new DeviceInfo();
                // Any missing child element makes .Value throw, so one malformed device aborts the
                // whole parse.
                device.SetDeviceId(deviceInfo.Element("DeviceID").Value);
                device.SetFriendlyName(deviceInfo.Element("FriendlyName").Value);
                // Split keeps empty entries, so "1,,3" gives three items and an empty element
                // gives one empty string.
                device.SetCapabilityIds(deviceInfo.Element("CapabilityIDs").Value.Split(new char[]
                {
                    ','
                }));
                // State values are kept as a parallel array to the capability IDs; nothing here
                // checks the two counts match.
                device.SetCurrentState(deviceInfo.Element("CurrentState").Value.Split(new char[]
                {
                    ','
                }));
                deviceList.GetDevices().Add(device);
            }
        }
        XElement groupInfos = pairedList.Element("GroupInfos");
        if (groupInfos != null)
        {
            foreach (XElement groupInfo in groupInfos.Elements("GroupInfo"))
            {
                ItemContainer group = new ItemContainer();
                group.SetGroupId(groupInfo.Element("GroupID").Value);
                group.SetGroupName(groupInfo.Element("GroupName").Value);
                group.SetCapabilityIds(groupInfo.Element("GroupCapabilityIDs").Value.Split(new char[]
                {
                    ','
                }));
                group.SetCapabilityValues(groupInfo.Element("GroupCapabilityValues").Value.Split(new char[]
                {
                    ','
                }));
                group.Children = new List<DeviceInfo>();
                // Unlike the top-level sections, a group without DeviceInfos is not tolerated and
                // throws here.
                foreach (XElement memberInfo in groupInfo.Element("DeviceInfos").Elements("DeviceInfo"))
                {
                    DeviceInfo member = new DeviceInfo();
                    member.SetDeviceId(memberInfo.Element("DeviceID").Value);
                    member.SetFriendlyName(memberInfo.Element("FriendlyName").Value);
                    member.SetCapabilityIds(memberInfo.Element("CapabilityIDs").Value.Split(new char[]
                    {
                        ','
                    }));
                    member.SetCurrentState(memberInfo.Element("CurrentState").Value.Split(new char[]
                    {
                        ','
                    }));
                    group.Children.Add(member);
                }
                deviceList.GetGroups().Add(group);
            }
        }
        return deviceList;
    }
}
}
