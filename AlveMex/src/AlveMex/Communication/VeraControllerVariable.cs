/*
 * Wraps an AlveMex.Data.VeraControllerVariable record and exposes its category, device, scene and
 * command fields. It reports a status only when the record names a display variable.
 */
using System;
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class VeraControllerVariable : BaseDeviceVariable
    {
        
        #region Constants

        /// <summary>
        /// Both action strings end in '=', so a colour or colour-temperature target value is
        /// appended directly after them.
        /// </summary>
        public const String ColorCommandAction = "SetColorRGB&newColorRGBTarget=";
        public const String ColorTemperatureCommandAction = "SetColor&newColorTarget=";

        #endregion
        
        #region Public Properties
        
        public VeraCategory Category => (VeraCategory)Data.Category;
        public String DeviceID => Data.DeviceID;
        public String SceneID => Data.SceneID;
        public String CommandService => Data.CommandService;
        public String CommandAction => Data.CommandAction;

        public String Attribute => Data.DisplayVariable;

        #endregion

        /// <summary>
        /// Hides the base Data with the Vera-specific record type; the 'as' cast yields null if the
        /// base record is of another type.
        /// </summary>
        public new AlveMex.Data.VeraControllerVariable Data => base.Data as AlveMex.Data.VeraControllerVariable;
        
        public VeraControllerVariable(AlveMex.Data.VeraControllerVariable data) : base(data)
        {
        }

        #region Public Methods

        
        /// <summary>
        /// Returns true only when Attribute (the record's DisplayVariable) is non-empty; both null
        /// and "" give false.
        /// </summary>
        public override Boolean providesStatus()
        {
            if (string.IsNullOrEmpty(Attribute))
            {
                return false;
            }

            return true;
        }

        #endregion
        
    }
}
