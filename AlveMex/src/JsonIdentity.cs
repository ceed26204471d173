/*
 * Reads the "id" and "name" string properties of a JSON object once, at construction, and exposes
 * them unchanged.
 */
using Newtonsoft.Json.Linq;

internal sealed class JsonIdentity
{
    private readonly string id;
    private readonly string name;

    internal JsonIdentity(JObject json)
    {
        id = (string)json["id"];
        name = (string)json["name"];
    }

    internal string GetId()
    {
        return id;
    }

    internal string GetName()
    {
        return name;
    }
}
