/*
 * Builds the Harmony-side data for the switch, media-command and supported-commands variables of a
 * device. It splits the device Id at ':' into a category and an identifier. The category becomes
 * the activity category only when it reads "activity"; any other text becomes the device category.
 */
namespace AlveMex.Communication
{
    using Data;

    internal class HarmonyVariableGenerator : BaseVariableGenerator
    {
        #region BaseVariableGenerator
        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Data.Device device)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateVariableData(device, AlveMex.Data.HarmonyAttribute.on));
            // The raw value is the text "false" or "true", and the view sees it as "Off" or "On".
            variable.AddMapping("false", "Off");
            variable.AddMapping("true", "On");
            return variable;
        }

        protected override Data.BaseDeviceVariable CreateMediaCommandVariable(Data.Device device)
        {
            return this.CreateVariableData(device, AlveMex.Data.HarmonyAttribute.function);
        }

        protected override Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Data.Device device)
        {
            return this.CreateVariableData(device, AlveMex.Data.HarmonyAttribute.supported_functions);
        }
        #endregion  //  BaseVariableGenerator

        private AlveMex.Data.HarmonyVariable CreateVariableData(Data.Device device, AlveMex.Data.HarmonyAttribute attribute)
        {
            string identifier;
            string category;
            ParseDeviceInfo(device.Id, out category, out identifier, ':');
            // The comparison is exact, so "Activity" or an empty category becomes
            // HarmonyCategory.device.
            return new AlveMex.Data.HarmonyVariable { Category = (category == "activity" ? AlveMex.Data.HarmonyCategory.activity : AlveMex.Data.HarmonyCategory.device), Identifier = identifier, Attribute = attribute };
        }
    }
}
