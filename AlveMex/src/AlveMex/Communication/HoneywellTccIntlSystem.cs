/*
 * Publishes only the system-wide mode, writing SystemMode unchanged into any variable whose
 * attribute is "systemMode".
 */
namespace AlveMex.Communication {
	internal class HoneywellTccIntlSystem : HoneywellTccIntlDevice {
		public HoneywellTccIntlSystem(string deviceId)
			: base(deviceId) {
		}

		public override void UpdateVariables() {
			foreach (HoneywellTccIntlVariable variable in this.Variables) {
				if (variable.Attribute == "systemMode") {
					variable.SetVariable(this.SystemMode);
				}
			}
		}
	}
}
