/*
 * An exception that carries its message plus a JContainer, which Container() returns as given.
 */
using Newtonsoft.Json.Linq;
using System;

internal sealed class ContainerException : Exception
{
	readonly JContainer response;

	public ContainerException(string message, JContainer response) : base(message)
	{
		this.response = response;
	}

	public JContainer Container()
	{
		return response;
	}
}
