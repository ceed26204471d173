/*
 * Keeps the field bindings of one device and fills their values from a JSON state object. Each
 * binding's variable name picks a fixed key, a status-code test or a JSON path expression. Callers
 * add bindings to the list Fields returns, then call ApplyContainer whenever new state arrives.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

sealed class ChannelMapping
{
    private readonly String deviceID;
    private readonly List<FieldBinding> triggerables;

    public ChannelMapping(String deviceID)
    {
        this.deviceID = deviceID;
        this.triggerables = new List<FieldBinding>();
    }

    public String Name()
    {
        return this.deviceID;
    }

    public List<FieldBinding> Fields()
    {
        // Returns the stored list itself, so bindings added to it are the ones ApplyContainer
        // later updates.
        return this.triggerables;
    }

    public void ApplyContainer(JContainer state)
    {
        foreach (FieldBinding triggerable in this.Fields())
        {
            String variable = triggerable.getVariable();
            switch (variable)
            {
                case "channel_number":
                    triggerable.setValue((String)state["major"]);
                    break;
                case "channel_name":
                    triggerable.setValue((String)state["callsign"]);
                    break;
                case "program_title":
                    triggerable.setValue((String)state["title"]);
                    break;
                case "power":
                    int code = (int)state["status"]["code"];
                    // Any 2xx code counts as on: 204 gives "on", while 404 or 199 gives "off".
                    String power = 200 <= code && code <= 299 ? "on" : "off";
                    triggerable.setValue(power);
                    break;
                default:
                    // Only names starting with $ are evaluated as paths; any other unknown name
                    // leaves the binding's value unchanged.
                    if (triggerable.getVariable().StartsWith("$"))
                    {
                        String text = JsonPathHelper.getExpressionValue(state, triggerable.getVariable());
                        triggerable.setValue(text);
                    }
                    break;
            }
        }
    }
}
