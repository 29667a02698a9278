namespace IxtaRex
{
    /// <summary>
    /// The shortcuts an install can make: one on the desktop, the rest in its Programs menu folder.
    /// </summary>
    internal enum ShortcutType
    {
        DesktopText,
        ProgramsText,
        ProgramsUpdate,
        ProgramsNetwork,
        ProgramsManger,
        ProgramsHelp,
        ProgramsUnInstall
    }
}
