/*
 * Font family names held as string constants, usable wherever a compile-time constant is required.
 */
namespace AlveMex.Data
{
    public static class FontIconLibraries
    {
        public const string SegoeMDL2Assets = "Segoe MDL2 Assets";
        public const string MaterialIconsOutlined = "Material Icons Outlined";
    }
}
