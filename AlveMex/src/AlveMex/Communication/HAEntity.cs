using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// One hub entity ("light.kitchen") and the variables bound to it. The hub's state messages
    /// (LoadStateData) refresh the variables; a write from the view becomes a call_service command
    /// for the entity's domain. Subclasses per domain map attributes and services.
    /// </summary>
    internal class HAEntity : IDisposable
    {
        public HAEntity(string entityId)
        {
            EntityId = entityId;
            Variables = new List<HomeAssistantVariable>();
        }

        public string EntityId { get; }

        /// <summary>
        /// The text before the first '.' of the entity id, e.g. "light".
        /// </summary>
        public string Domain => EntityId.Substring(0, EntityId.IndexOf('.'));

        public HomeAssistant Owner { get; private set; }

        public List<HomeAssistantVariable> Variables { get; }

        public string State { get; private set; }

        public JObject Attributes { get; private set; }

        /// <summary>
        /// The whole state message, for the fields next to attributes (last_changed, last_updated).
        /// </summary>
        JObject _stateData;

        internal HAUnitSystem UnitSystem => Owner.UnitSystem;

        internal void SetOwner(HomeAssistant owner)
        {
            Owner = owner;
        }

        internal void LoadStateData(JToken state)
        {
            _stateData = state as JObject;
            State = (string)state?["state"];
            Attributes = state?["attributes"] as JObject;
            RefreshVariables();
        }

        /// <summary>
        /// Each variable reads its attribute: a domain's custom value first, then the state, then
        /// the entity attribute or state-message field of that name.
        /// </summary>
        public virtual void RefreshVariables()
        {
            foreach (var variable in Variables)
            {
                string attribute = variable.Attribute;
                object value;
                if (!TryGetCustomAttribute(attribute, out value))
                {
                    if (attribute == "state")
                        value = State;
                    else
                        value = ToValue(Attributes?[attribute] ?? _stateData?[attribute]);
                }
                if (TryGetUnit(attribute, out string unit))
                    variable.SetUnit(unit);
                variable.SetVariableWithObjectValue(value);
            }
        }

        static object ToValue(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return null;
            switch (token.Type)
            {
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.Date:
                    return ((DateTime)token).ToUniversalTime();
                case JTokenType.Array:
                    return token.Select(x => x.ToString()).ToArray();
                default:
                    return token.ToString();
            }
        }

        public virtual Task SetVariableFromView(HomeAssistantVariable variable, string value, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        internal bool ShouldUpdateVariableDuringSet(HomeAssistantVariable variable) => ShouldUpdateVariableDuringSet(variable.Attribute);

        /// <summary>
        /// True shows the written value at once; false waits for the hub's state message.
        /// </summary>
        protected virtual bool ShouldUpdateVariableDuringSet(string attribute) => false;

        protected virtual bool TryGetCustomAttribute(string attribute, out object value)
        {
            value = null;
            return false;
        }

        protected virtual bool TryGetUnit(string attribute, out string unit)
        {
            unit = null;
            return false;
        }

        /// <summary>
        /// A hub-relative path ("/api/camera_proxy/...") is made absolute against the hub's URL.
        /// </summary>
        protected string GetAbsoluteUrl(string url)
        {
            if (url != null && url.StartsWith("/"))
                return Owner.ActiveUrl + url;
            return url;
        }

        protected Task CallService(string service, CancellationToken cancellationToken)
        {
            return CallService(Domain, service, EntityId, null, cancellationToken);
        }

        protected Task CallService(string service, Dictionary<string, JToken> data, CancellationToken cancellationToken)
        {
            return CallService(Domain, service, EntityId, data, cancellationToken);
        }

        protected async Task CallService(string domain, string service, string entityId, Dictionary<string, JToken> data, CancellationToken cancellationToken)
        {
            var serviceData = new JObject { ["entity_id"] = entityId };
            if (data != null)
            {
                foreach (var item in data)
                    serviceData[item.Key] = item.Value;
            }
            await Owner.SendWebSocketCommand(new JObject
            {
                ["type"] = "call_service",
                ["domain"] = domain,
                ["service"] = service,
                ["service_data"] = serviceData
            }, cancellationToken);
        }

        public virtual void Dispose()
        {
        }
    }
}
