/*
 * Holds the command strings for a Harmony hub: the outbound region names requests sent to it, and
 * the inbound region names messages expected back.
 */
namespace Harmony
{
    static class Commands
    {
        #region outbound
        public const string ChangeChannel = "harmony.engine?changeChannel";

        /// <summary>
        /// Unlike ChangeChannel, RunActivity and State, this and the next two strings carry the
        /// full vnd.logitech.harmony prefix.
        /// </summary>
        public const string Config = "vnd.logitech.harmony/vnd.logitech.harmony.engine?config";

        public const string HoldAction = "vnd.logitech.harmony/vnd.logitech.harmony.engine?holdAction";

        public const string FixActivity = "vnd.logitech.harmony/vnd.logitech.harmony.engine?helpSync";

        public const string RunActivity = "harmony.activityengine?runactivity";

        public const string State = "connect.statedigest?get";
        #endregion

        #region inbound
        public const string HelpDiscretesResponse = "harmony.engine?helpdiscretes";

        public const string StartActivityFinishedResponse = "harmony.engine?startActivityFinished";

        public const string StartActivityResponse = "harmony.engine?startActivity";

        /// <summary>
        /// Pairs with State: the same statedigest target, with notify in place of get.
        /// </summary>
        public const string StateNotifyResponse = "connect.statedigest?notify";
        #endregion
    }
}
