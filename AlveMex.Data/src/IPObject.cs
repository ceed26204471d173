/*
 * Holds an IP address and port and edits them through IPObjectEditor: the port field is shown only
 * when requested, and Save validates either with the supplied function or, by default, by parsing
 * the address text.
 */
using System;
using System.Xml.Serialization;
using System.Net;
using System.Threading.Tasks;
using System.Threading;

namespace AlveMex.Data
{
	public class IPObject
	{
		public string IPAddress { get; set; }
		public int Port { get; set; } = 80;
	}

	public class IPObjectEditor : DefaultEditor
	{
		public IPObject IPObject
		{
			get
			{
				return (IPObject)EditObject;
			}
		}

		public string IPAddress
		{
			get
			{
				return IPObject.IPAddress;
			}
		}

		bool ShowPort { get; }
		Func<IPObject, CancellationToken, Task> ValidationFunction { get; }

		public IPObjectEditor(IPObject editObject, bool showPort, Func<IPObject, CancellationToken, Task> validationFunction = null)
			: base(editObject)
		{
			ShowPort = showPort;
			ValidationFunction = validationFunction;
		}

		public override string Title => "IP Address";

		/// <summary>
		/// The address is always shown and the port follows ShowPort; every other property keeps
		/// the base class's decision.
		/// </summary>
		public override bool IsVisible(string propertyName, bool visible)
		{
			if (propertyName == nameof(IPAddress))
			{
				return true;
			}
			else if (propertyName == nameof(IPObject.Port))
			{
				return ShowPort;
			}
			return base.IsVisible(propertyName, visible);
		}

		/// <summary>
		/// Save reports rejection by throwing, not by returning false: a custom validator must
		/// throw to fail, since its task is only awaited.
		/// </summary>
		public override async Task<bool> Save(CancellationToken cancellationToken)
		{
			if (ValidationFunction != null)
			{
				await ValidationFunction(IPObject, cancellationToken);
			}
			else
			{
				var address = System.Net.IPAddress.Parse(IPAddress); //can throw FormatException
			}
			return true;
		}
	}
}
