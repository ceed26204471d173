/*
 * A generator whose stream variable for any device is always a fresh IPCameraVariable data object.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
	internal class IPCameraVariableGenerator : BaseVariableGenerator
	{
		protected override AlveMex.Data.BaseDeviceVariable CreateStreamVariable(AlveMex.Data.Device device)
		{
			return new AlveMex.Data.IPCameraVariable();
		}
	}
}
