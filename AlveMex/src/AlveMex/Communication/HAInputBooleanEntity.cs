using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using AlveMex.Data;
using System;

namespace AlveMex.Communication
{
internal sealed class HAInputBooleanEntity : HAEntity
{
	public HAInputBooleanEntity(string name) : base(name) { }

	public override async Task SetVariableFromView(HomeAssistantVariable target, string stateName, CancellationToken cancellationToken)
	{
		// Only the "state" attribute is supported, sent as "turn_" plus the state name, for
		// example "turn_on"; any other attribute throws NotSupportedException.
		if (target.Attribute == "state")
		{
			await CallService("turn_" + stateName, cancellationToken);
			return;
		}
		throw new NotSupportedException();
	}
}
}
