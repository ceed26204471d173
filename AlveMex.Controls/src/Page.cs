namespace AlveMex.Controls;

/// <summary>
/// A page of the design surface: takes the focus, font and resource behaviour of PageBase; the
/// content page builds on it.
/// </summary>
public class Page : PageBase
{
}
