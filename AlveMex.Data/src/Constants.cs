/*
 * Holds the start page file name as a compile-time string constant.
 */
namespace AlveMex.Data
{
    public static class Constants
    {
        public const string StartPage = "MainPage.xaml";
    }
}
