/// <summary>
/// Binds a new BinderTarget to the given navigation page, then initializes it.
/// </summary>
internal sealed class NavigationPageBinder : ViewBinder<BinderTarget>
{
    public NavigationPageBinder(AlveMex.Data.NavigationPage page) : base(new BinderTarget(), null)
    {
        Bind(GetTarget(), page, null);
        Initialize();
    }
}
