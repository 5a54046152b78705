namespace Evritra.IdeaLife.Entity.Enum
{
    /// <summary>
    /// The state of a downloaded software, or of its update.
    /// </summary>
    public enum SoftStatus
    {
        Download,
        WaitingForInstalling,
        Installing,
        FromMyApps,
        PreparedToUpdate,
        PreparedUpdateing
    }
}
