namespace AlveMex.Communication
{
    /// <summary>
    /// A variable bound to one attribute of a Wink device or light group, or to a scene.
    /// </summary>
    internal class WinkVariable : BaseDeviceVariable
    {
        public new AlveMex.Data.WinkVariable Data => base.Data as AlveMex.Data.WinkVariable;
        public AlveMex.Data.WinkControlType ControlType => Data.ControlType;
        public string DeviceID => Data.DeviceID;
        public string DeviceType => Data.DeviceType;
        public string GroupID => Data.GroupID;
        public string SceneID => Data.SceneID;
        public string Attribute => Data.Attribute;

        public WinkVariable(AlveMex.Data.WinkVariable data) : base(data)
        {
        }

        public override bool providesStatus()
        {
            return ControlType != AlveMex.Data.WinkControlType.Scene;
        }
    }
}
