namespace Evritra.IdeaLife.Entity
{
    /// <summary>
    /// A software installed on this machine, as the registry lists it.
    /// </summary>
    public class RegistrySoftwareInfo
    {
        public string SoftwareGuid { get; set; }
        public string DisplayName { get; set; }
        public string DisplayVersion { get; set; }
    }
}
