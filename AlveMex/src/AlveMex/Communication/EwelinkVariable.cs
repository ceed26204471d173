namespace AlveMex.Communication
{
    /// <summary>
    /// A variable bound to one attribute of an eWeLink device, named by the device's id and key.
    /// </summary>
    class EwelinkVariable : BaseDeviceVariable
    {
        public new AlveMex.Data.EwelinkVariable Data => base.Data as AlveMex.Data.EwelinkVariable;
        public string Attribute => Data.Attribute;
        public string Id => Data.Id;
        public string Key => Data.Key;
        public int Uiid => Data.Uiid;
        public int Channel => Data.Channel;

        public EwelinkVariable(AlveMex.Data.EwelinkVariable data) : base(data)
        {
        }
    }
}
