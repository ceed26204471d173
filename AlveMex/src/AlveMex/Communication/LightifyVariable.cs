/*
 * Wraps the stored variable data and exposes its category, identifier and attribute for
 * LightifyClient. It also carries SetTimestamp, which the client uses to keep polls from
 * overwriting a value that was just written. Variables for scenes, by category or by attribute,
 * report no status.
 */
namespace AlveMex.Communication
{
    using System;

    internal class LightifyVariable : BaseDeviceVariable
    {
        internal string Attribute => this.Data.Attribute;
        internal string Category => this.Data.Category;
        internal string Identifier => this.Data.Identifier;

        /// <summary>
        /// Set on each local write and reset to MinValue on connect; UpdateVariables skips polled
        /// values for 40 seconds after it.
        /// </summary>
        internal DateTime SetTimestamp { get; set; }

        public Data.LightifyVariable Data => base.Data as Data.LightifyVariable;

        public LightifyVariable(Data.LightifyVariable data) : base(data)
        {
        }

        public override bool providesStatus()
        {
            // A scene is applied rather than read back, so neither a scene source nor a scene
            // attribute has a status to show.
            if (this.Category == "scene" || this.Attribute == "scene")
            {
                return false;
            }

            return true;
        }
    }
}
