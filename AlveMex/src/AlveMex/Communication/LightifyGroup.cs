/*
 * Holds one group as UpdateGroups builds it: its id, its name, its member device ids and its scene
 * id-to-name map.
 */
namespace AlveMex.Communication
{
    using System.Collections.Generic;

    internal class LightifyGroup
    {
        internal string Id { get; set; }
        internal string Name { get; set; }
        internal string[] Devices { get; set; }
        internal Dictionary<string, string> Scenes { get; set; }
    }
}
