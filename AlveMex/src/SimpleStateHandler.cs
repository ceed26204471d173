/*
 * Adds no behaviour of its own and only passes the given host to the ItemProcessor base.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Xml.Serialization;
using AlveMex.Data;

internal sealed class SimpleStateHandler : ItemProcessor
{
    public SimpleStateHandler(ElementHost host) : base(host) { }
}
