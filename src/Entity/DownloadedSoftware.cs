using Evritra.IdeaLife.Entity.Enum;

namespace Evritra.IdeaLife.Entity
{
    /// <summary>
    /// A software downloaded by a user, from the server's history or the local records.
    /// </summary>
    public class DownloadedSoftware
    {
        public string SoftwareID { get; set; }
        public string SoftwareName { get; set; }
        public string SoftwareGuid { get; set; }
        public string Version { get; set; }
        public string LatestVersion { get; set; }
        public string SavePath { get; set; }
        public string IconLocalPath { get; set; }
        public string UserID { get; set; }
        public SoftStatus SoftStatus { get; set; }
        public SoftStatus UpdateSoftStatues { get; set; }
    }
}
