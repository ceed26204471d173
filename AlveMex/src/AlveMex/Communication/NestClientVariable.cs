/*
 * Wraps a Nest client variable record, exposing its id and attribute and deriving a camera id and
 * name from ids that start with "quartz.legacy.".
 */
using System;
using Variable = AlveMex.Data.NestClientVariable;

using AlveMex.Data;

namespace AlveMex.Communication
{
	class NestClientVariable : BaseDeviceVariable
	{
		public string Id => Data.Id;
		public NestClientAttribute Attribute => (NestClientAttribute)Data.Attribute;

		public new Variable Data => base.Data as Variable;

		public NestClientVariable(Variable data) : base(data)
		{

		}

		/// <summary>
		/// Example: "quartz.legacy.home.cam1" keeps the last segment and returns "quartz.cam1";
		/// other ids are returned unchanged.
		/// </summary>
		public string GetActualID()
		{
			string id = this.Id;
			if (id.StartsWith("quartz.legacy."))
			{
				var liCamName = id.LastIndexOf('.');
				string cameraName = id.Substring(liCamName + 1);
				return "quartz." + cameraName;
			}
			else
			{
				return id;
			}
		}

		public string GetCameraName()
		{
			string id = this.Id;
			if (id.StartsWith("quartz.legacy."))
			{
				var liCamName = id.LastIndexOf('.');
				// 14 is the length of "quartz.legacy.", so "quartz.legacy.home.cam1" yields
				// "home".
				return id.Substring(14, liCamName - 14);
			}
			else
			{
				return id;
			}
		}
	}
}
