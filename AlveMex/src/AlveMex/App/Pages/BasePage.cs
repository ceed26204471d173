namespace AlveMex.App
{
    /// <summary>
    /// Base of the app's own content pages (editor, access code, login).
    /// </summary>
    internal class BasePage : Pages.DefaultContentPage
    {
    }
}
