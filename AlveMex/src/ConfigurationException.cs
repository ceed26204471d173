/*
 * Sealed exception that carries only a caller-supplied message and adds no state of its own.
 */
using System;

internal sealed class ConfigurationException : Exception
{
    public ConfigurationException(string message)
        : base(message)
    {
    }
}
