/*
 * Defines the data carriers passed with events: a variable's name and new value, a server change
 * with the action it requires and a container name, a server-sent event message, and an immutable
 * server/container pair.
 */
namespace AlveMex.Communication
{
    using System;
    using Data;

    internal class VariableChangedArgs : EventArgs
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public VariableChangedArgs(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    internal enum ServerAction
    {
        None,
        Reconfigure,
        OpenContainer
    }

    /// <summary>
    /// Its properties are get-only and set once in the constructor, so a value of this struct
    /// cannot be changed after creation.
    /// </summary>
    internal struct NowPlayingInfo
    {
        public string Server { get; }
        public string Container { get; }

        public NowPlayingInfo(string server, string container)
        {
            Server = server;
            Container = container;
        }
    }

    internal class ServerChangedEventArgs : EventArgs
    {
        internal ServerAction RequiredAction { get; }
        internal string Container { get; }

        public ServerChangedEventArgs(ServerAction requiredAction, string container)
        {
            RequiredAction = requiredAction;
            Container = container;
        }
    }

    internal class SseMessageEventArgs : EventArgs
    {
        public string Id { get; internal set; }
        public string Data { get; internal set; }
        public string EventType { get; internal set; }
    }
}
