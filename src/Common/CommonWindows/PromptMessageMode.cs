namespace Evritra.IdeaLife.Common.CommonWindows
{
    /// <summary>
    /// The buttons of a prompt: Ask gives Yes and No, Msg gives OK.
    /// </summary>
    public enum PromptMessageMode
    {
        Ask,
        Msg
    }
}
