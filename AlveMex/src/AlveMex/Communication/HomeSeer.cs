/*
 * String keys whose text equals their own names, and a two-member category enum where device is 0
 * and scene is 1.
 */
namespace AlveMex.Communication
{
    static class HomeSeerAttribute
    {
        internal const string label = "label";
        internal const string last_change = "last_change";
        internal const string value = "value";
        internal const string status_image = "status_image";
    }
    enum HomeSeerCategory
    {
        device,
        scene
    }
}
