/*
 * Holds the identity and shared mode state of one controllable unit, parsed from a pipe-separated
 * id, along with the variables that subclasses fill in UpdateVariables.
 */
using System;
using System.Collections.Generic;
using AlveMex.Data;

namespace AlveMex.Communication {
	internal class HoneywellTccIntlDevice {
		internal List<HoneywellTccIntlVariable> Variables { get; }
		
		internal string DeviceId { get; }
		
		internal string TypeId { get; }
		
		internal string LocationId { get; }
		
		internal string SystemId { get; }
		
		internal string ObjectId { get; }

		internal string SystemMode { get; set; }

		internal DateTime? SystemModeTimeUntil { get; set; }
		
		internal bool? SystemModeIsPermanent { get; set; }

		internal bool IsOnline { get; set; }

		public HoneywellTccIntlDevice(string deviceId) {
			this.Variables = new List<HoneywellTccIntlVariable>();
			
			this.DeviceId = deviceId;
			
			// For example, "a|b|c|d" gives TypeId "a", LocationId "b", SystemId "c" and ObjectId
			// "d". Fewer than three parts leave all four null, and five or more parts leave
			// ObjectId null.
			string[] parts = deviceId.Split(new char[1] {
				'|'
			});
			if (parts.Length >= 3) {
				this.TypeId = parts[0];
				this.LocationId = parts[1];
				this.SystemId = parts[2];
				if (parts.Length == 4) {
					this.ObjectId = parts[3];
				}
			}
		}
		
		public virtual void UpdateVariables() {
		}
	}
}
