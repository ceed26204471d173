/*
 * Holds the latest polled state of one light as text attributes keyed by API property name.
 * UpdateLights adds a combined hex "color" entry. The computed flags only test keys in that map,
 * so they are true whenever the key exists, even when its value is null.
 */
namespace AlveMex.Communication
{
    using System.Collections.Generic;

    internal class LightifyLight
    {
        #region Properties
        internal string Id { get; set; }
        internal string Name { get; set; }
        internal Dictionary<string, string> Attributes { get; }
        #endregion  //  Properties

        public LightifyLight()
        {
            this.Attributes = new Dictionary<string, string>();
        }

        #region Computed Properties
        /// <summary>
        /// Needs the lowercase text "true", which UpdateLights produces for boolean properties.
        /// </summary>
        public bool Online => (this.Attributes.Get("online") == "true");
        public bool HasPower => this.Attributes.ContainsKey("onOff");
        public bool HasBrightness => this.Attributes.ContainsKey("brightness");
        public bool HasColor => this.Attributes.ContainsKey("color");
        public bool HasTemperature => this.Attributes.ContainsKey("colorTemperature");
        #endregion  //  Computed Properties
    }
}
