namespace AlveMex.Communication
{
    /// <summary>
    /// One value (battery, door_state, state) of the lock its Identifier names.
    /// </summary>
    internal class AugustHomeVariable : BaseDeviceVariable
    {
        public string Identifier => Data.Identifier;
        public AlveMex.Data.AugustHomeAttribute Attribute => Data.Attribute;

        public new AlveMex.Data.AugustHomeVariable Data => base.Data as AlveMex.Data.AugustHomeVariable;

        public AugustHomeVariable(AlveMex.Data.AugustHomeVariable data) : base(data)
        {
        }
    }
}
