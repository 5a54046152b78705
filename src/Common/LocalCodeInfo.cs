namespace Evritra.IdeaLife.Common
{
    /// <summary>
    /// The client's local settings.
    /// </summary>
    public static class LocalCodeInfo
    {
        /// <summary>
        /// The language of the client's texts.
        /// </summary>
        public static string LocalLanguage = "en-US";
    }
}
