/*
 * Starts the WinForms app after a duplicate-instance check. The check looks for another running
 * process whose main module has the same file path. If it finds one, it asks the user whether to
 * start anyway, and any error in the check allows the launch.
 */
namespace BoltReporter;

static class Program
{
    /// <summary>
    /// アプリケーションのメイン エントリ ポイントです。
    /// </summary>
    [STAThread]
    static void Main()
    {
        // Runs before the check so the warning dialog already uses the application's visual
        // configuration.
        ApplicationConfiguration.Initialize();

        if (!ShouldLaunchAnotherInstance())
        {
            return;
        }

        Application.Run(new MainForm());
    }

    static bool ShouldLaunchAnotherInstance()
    {
        try
        {
            using var current = System.Diagnostics.Process.GetCurrentProcess();
            string? currentPath = current.MainModule?.FileName;
            if (string.IsNullOrEmpty(currentPath))
            {
                return true;
            }

            foreach (var proc in System.Diagnostics.Process.GetProcesses())
            {
                // Each Process object is disposed after inspection, including the skipped current
                // one.
                using (proc)
                {
                    if (proc.Id == current.Id)
                    {
                        continue;
                    }

                    try
                    {
                        // Paths are compared ignoring case; the first match decides the result,
                        // and No is preselected because Button2 is the default.
                        if (string.Equals(proc.MainModule?.FileName, currentPath, StringComparison.OrdinalIgnoreCase))
                        {
                            var result = MessageBox.Show(
                                "Another instance of BoltReporter is already running. Do you want to open another instance?",
                                "BoltReporter Already Running",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button2);
                            return result == DialogResult.Yes;
                        }
                    }
                    catch
                    {
                        // ignore access denied or running as different user
                    }
                }
            }
        }
        catch
        {
            // ignore and default to launching
        }

        return true;
    }
}
