/*
 * Runs one client start in a fixed order. It loads the translations, refuses to run from a folder
 * that fails IsSafeLocation, checks .NET, and asks for a server folder until one passes
 * CheckServerDir or the user cancels. With a server, it installs MDAC and Jet when they are
 * missing, then copies the server's version when the client's differs. It then removes old
 * versions, creates the shortcut and starts the launcher. Globals carries the shared state
 * (ServerDir, progressForm, NumberOfFilesToHandle) between these steps. The two update exceptions
 * become an error box, other exceptions are recorded, and WriteErrors runs on every path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using _3PStart.Logic;

namespace _3PStart
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                // before any FindTranslation and any registry read
                Globals.AddTranslations();

                if (!Globals.IsSafeLocation())
                {
                    string mess = Globals.FindTranslation(24) + "\n\n" + Globals.FindTranslation(25) + "\n" + Globals.FindTranslation(26) + "\n" + Globals.FindTranslation(27) + "\n" + Globals.FindTranslation(28);
                    MessageBox.Show(mess, Globals.FindTranslation(33), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // When the check returns false the start ends here, before any server folder is
                // asked for.
                if (!Globals.CheckDotNetversion(true))
                {
                    return;
                }

                // without a server this start only runs the version that is already here
                bool withServer = true;
                // The loop repeats while a chosen folder fails CheckServerDir. Cancelling sets
                // withServer to false, which ends the loop and skips the whole server block below.
                while (withServer && !Globals.CheckServerDir())
                {
                    FolderBrowserDialog fbd = new FolderBrowserDialog();
                    fbd.Description = Globals.FindTranslation(3);
                    withServer = fbd.ShowDialog() == DialogResult.OK;
                    if (withServer)
                    {
                        Globals.ServerDir = fbd.SelectedPath;
                    }
                }

                if (withServer)
                {
                    // Each setup starts only when its component check fails and its package check
                    // passes. WaitForExit makes the Jet check run after the MDAC setup has ended.
                    if (!Globals.CheckMDAC() && Globals.CheckUpdatePackageMDAC())
                    {
                        Process.Start(Globals.ServerSrcFileUpdateMDACEXE).WaitForExit();
                    }
                    if (!Globals.CheckJet() && Globals.CheckUpdatePackageJet())
                    {
                        Process.Start(Globals.ServerSrcFileUpdateJetEXE).WaitForExit();
                    }

                    if (!Globals.IsClientAndServerVersionIdentical())
                    {
                        // The count is set before the form is created; the using disposes the form
                        // whether the copy returns or throws.
                        Globals.NumberOfFilesToHandle = Globals.GetNumberOfFilesInDirAndSubDirs(Globals.ServerDirUpdateClient);
                        using (Globals.progressForm = new ProgressForm())
                        {
                            Globals.progressForm.Show();
                            // The copy blocks the UI thread, so the form is painted once before it
                            // starts.
                            Application.DoEvents();
                            Globals.CleanDirectory();
                            Globals.CopyNewVersion();
                        }
                    }
                }

                // These steps also run without a server, so the version already on the client is
                // tidied and started.
                Globals.RemoveOldVersions();
                Globals.CreateShortCut();

                if (File.Exists(Globals.ClientSrcFile3PLauncherEXE))
                {
                    Process.Start(Globals.ClientSrcFile3PLauncherEXE);
                }
                else
                {
                    MessageBox.Show(Globals.FindTranslation(32), Globals.FindTranslation(1), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex) when (ex is VersionInUseException || ex is InstallationException)
            {
                MessageBox.Show(ex.Message, Globals.FindTranslation(29), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                // Other exceptions are only recorded here; the finally block writes them out,
                // including after the early returns above.
                Globals.AddErrors("3PStart", ex);
            }
            finally
            {
                Globals.WriteErrors();
            }
        }
    }
}
