using AlveMex.Controls.WPF;

namespace AlveMex.Forms.Platform.WPF
{
    /// <summary>
    /// Image from UriSource that, with ApplyForeground, is drawn in the Foreground colour.
    /// </summary>
    public class FormsColoredImage : BitmapIcon
    {
        public bool ApplyForeground
        {
            get => ShowAsMonochrome;
            set => ShowAsMonochrome = value;
        }
    }
}
