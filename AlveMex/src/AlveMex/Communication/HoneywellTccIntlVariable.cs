/*
 * Exposes a stored variable record's device id and attribute, which the device classes switch on
 * when filling in values.
 */
using AlveMex.Data;

namespace AlveMex.Communication {
	internal class HoneywellTccIntlVariable : BaseDeviceVariable {
		public string DeviceId {
			get { return this.Data.DeviceId; }
		}

		public string Attribute {
			get { return this.Data.Attribute; }
		}

		public new AlveMex.Data.HoneywellTccIntlVariable Data {
			get { return base.Data as AlveMex.Data.HoneywellTccIntlVariable; }
		}

		public HoneywellTccIntlVariable(AlveMex.Data.HoneywellTccIntlVariable data)
			: base(data) {
		}
	}
}
