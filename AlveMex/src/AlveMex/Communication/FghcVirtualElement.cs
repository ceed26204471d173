/*
 * Immutable type, id and name of one element, plus its property path; for example, Name "lamp"
 * gives "ui.lamp.value".
 */
namespace AlveMex.Communication
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    internal class FghcVirtualElement
    {
        public string Type { get; }
        public string Id { get; }
        public string Name { get; }

        public string PropertyName => $"ui.{this.Name}.value";

        public FghcVirtualElement(string type, string id, string name)
        {
            this.Type = type;
            this.Id = id;
            this.Name = name;
        }
    }
}
