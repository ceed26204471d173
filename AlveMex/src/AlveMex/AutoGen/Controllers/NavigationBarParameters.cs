/*
 * Holds navigation bar settings with no logic: a title variable string and Button objects for the
 * back, left and right buttons.
 */
using AlveMex.AutoGen;
using AlveMex.Data;
using Label = AlveMex.Data.Label;

namespace AlveMex.AutoGen.Controllers
{
    internal class NavigationBarParameters
    {
        public string TitleVariable { get; set; }
        public Button BackButtonParameters { get; set; }
        public Button LeftButtonParameters { get; set; }
        public Button RightButtonParameters { get; set; }
    }
}
