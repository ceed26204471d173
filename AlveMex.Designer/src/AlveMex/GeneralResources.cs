namespace GeneralResources
{
    /// <summary>
    /// Folder and extension names of the project's files, as the rename commands use them. The
    /// image and script folders are the ones RefreshImageList and RefreshPluginsList read.
    /// </summary>
    static class GeneralResources
    {
        public static string ImageFolder => StringTable.Get(1892158111);
        public static string ScriptFolder => StringTable.Get(1892155986);
        public const string PageFolder = "Pages";
        public const string PageExtension = ".xml";
        public const string ImageExtension = ".png";
    }
}
