namespace Evritra.IdeaLife.Common
{
    /// <summary>
    /// Values shared by the whole client.
    /// </summary>
    public static class CommonValue
    {
        /// <summary>
        /// The area code of the store site, read from its cookie.
        /// </summary>
        public static string AreaCode = string.Empty;
    }
}
