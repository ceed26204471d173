/*
 * Wraps IPCameraVariable data and re-exposes the base Data as that typed data class.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
	internal class IPCameraVariable : BaseDeviceVariable
	{
		public new AlveMex.Data.IPCameraVariable Data => base.Data as AlveMex.Data.IPCameraVariable;

		public IPCameraVariable(AlveMex.Data.IPCameraVariable data) : base(data)
		{
		}

	}
}
