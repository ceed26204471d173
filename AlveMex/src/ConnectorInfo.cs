/*
 * Holds a mutable connector type and label; the constructor assigns both through the setters, and
 * all access goes through the get/set methods.
 */
using AlveMex.Data;

internal sealed class ConnectorInfo
{
	private GCConnectorType connectorType;

	private string label;

	public ConnectorInfo(GCConnectorType connectorType, string label)
	{
		SetConnectorType(connectorType);
		SetLabel(label);
	}

	public GCConnectorType GetConnectorType()
	{
		return connectorType;
	}

	public void SetConnectorType(GCConnectorType value)
	{
		connectorType = value;
	}

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		label = value;
	}
}
