namespace AlveMex.Communication
{
    using Data;

    internal class HarmonyVariableGenerator : BaseVariableGenerator
    {
        #region BaseVariableGenerator
        protected override RemappedVariable CreateSwitchVariable(Data.Device device)
        {
            RemappedVariable variable = new RemappedVariable(CreateVariableData(device, HarmonyAttribute.Activity));
            variable.AddMapping("false", "Off");
            variable.AddMapping("true", "On");
            return variable;
        }

        protected override Data.BaseDeviceVariable CreateMediaCommandVariable(Data.Device device)
        {
            return this.CreateVariableData(device, HarmonyAttribute.MediaCommand);
        }

        protected override Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Data.Device device)
        {
            return this.CreateVariableData(device, HarmonyAttribute.SupportedMediaCommands);
        }
        #endregion  //  BaseVariableGenerator

        private HarmonyVariable CreateVariableData(Data.Device device, HarmonyAttribute attribute)
        {
            string identifier;
            string category;
            ParseDeviceInfo(device.Id, out category, out identifier, ':');
            return new HarmonyVariable { Category = (category == "activity" ? HarmonyCategory.Activity : HarmonyCategory.Device), Identifier = identifier, Attribute = attribute };
        }
    }
}
