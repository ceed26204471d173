/*
 * Holds six dotted variable names as string constants. Consts are inlined at each use site, so
 * changing one needs its callers rebuilt.
 */
namespace AlveMex.Data {
    public class SystemVariables {
        public const string CurrentRoomNameVariable = "CurrentRoom.Name";
        public const string CurrentPageFileNameVariable = "CurrentPage.FileName";
        public const string CurrentPageTitleVariable = "CurrentPage.Title";
        public const string AppVersionVariable = "App.Version";
        public const string AppIsIdleVariable = "App.IsIdle";
        public const string AppOrientationVariable = "App.Orientation";
    }
}
