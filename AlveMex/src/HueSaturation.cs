/// <summary>
/// Stores a hex colour string with its hue and saturation, each converted by HexToHsv, scaled by
/// 100 and truncated, e.g. 0.426 becomes 42; ToString returns the hex text.
/// </summary>
internal struct HueSaturation
{
    private readonly int hue;

    private readonly int saturation;

    private readonly string text;

    public int Hue => this.hue;

    public int Saturation => this.saturation;

    public HueSaturation(string hex)
    {
        AlveMex.Communication.ColorConverter.HexToHsv(hex, out var hueValue, out var saturationValue, out var _);
        this.hue = (int)(hueValue * 100.0);
        this.saturation = (int)(saturationValue * 100.0);
        this.text = hex;
    }

    private string GetText()
    {
        return this.text;
    }

    public override string ToString()
    {
        return this.GetText();
    }
}
