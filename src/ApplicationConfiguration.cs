namespace BoltReporter;

/// <summary>
/// The startup settings that modern WinForms generates, written out for net48.
/// </summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
