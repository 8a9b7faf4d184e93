/*
 * Calls Globals directly to pin down four rules: how the saved language code is chosen, where the
 * server folder is kept and what makes it valid, the MDAC version threshold, and the server hash
 * check.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace _3PStart.Tests
{
    // the rules the jobs rest on, in this process: HKCU and HKLM are the run's own temp folders
    public class RuleTests
    {
        [Fact]
        public void Language_SavedCodePicksTheMessagesLanguageAndAnUnknownOneFallsBackToDutch()
        {
            // Mono closes every open handle of a key when the program closes its own, so each write opens the key anew
            Registry.CurrentUser.CreateSubKey(Globals.RegPathMain3P).SetValue("LangCode", "FR");
            // AddTranslations is called again after each write so that the newly saved code takes
            // effect.
            Globals.AddTranslations();
            Assert.Equal("Impossible de mettre à jour", Globals.FindTranslation(29));

            Registry.CurrentUser.CreateSubKey(Globals.RegPathMain3P).SetValue("LangCode", "XX");
            Globals.AddTranslations();
            // An unknown code such as "XX" gives the Dutch text.
            Assert.Equal("Kan niet updaten", Globals.FindTranslation(29));
        }

        [Fact]
        public void ServerDir_IsKeptInHkcuAndNeedsADatabaseOrDbConfig()
        {
            using (var client = new ClientRun())
            {
                string dir = Path.Combine(client.Root, "share");
                Directory.CreateDirectory(dir);
                // Setting ServerDir writes ServerPath to HKCU, and an empty folder fails the
                // check.
                Globals.ServerDir = dir;
                Assert.Equal(dir, Registry.CurrentUser.OpenSubKey(Globals.RegPathMain3P).GetValue("ServerPath"));
                Assert.False(Globals.CheckServerDir());

                // Each file is deleted after its check, so each one is shown to be enough on its
                // own.
                foreach (string name in new[] { "DORMENIX.mdb", "DORMENIX.db3", "DbConfig.xml" })
                {
                    File.WriteAllText(Path.Combine(dir, name), "");
                    Assert.True(Globals.CheckServerDir(), name);
                    File.Delete(Path.Combine(dir, name));
                }
            }
        }

        [Fact]
        public void Mdac_AVersionBelow27CountsAsMissing()
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\DataAccess");
            // A version of 2.60 counts as missing, while 2.81 passes.
            key.SetValue("Version", "2.60.6526.3");
            key.SetValue("FullInstallVer", "2.60.6526.3");
            Assert.False(Globals.CheckMDAC());

            key.SetValue("Version", "2.81.1117.0");
            key.SetValue("FullInstallVer", "2.81.1117.0");
            Assert.True(Globals.CheckMDAC());
            // The key is deleted so no later test finds an MDAC key it did not write.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Microsoft\DataAccess");
        }

        [Fact]
        public void CheckServerHash_TrueForASoundServerFalseWhenTheLauncherOrTheUpdateDiffers()
        {
            using (var client = new ClientRun())
            {
                Globals.ServerDir = client.Server;
                // The stub server, as copied, passes the check.
                Assert.True(Globals.CheckServerHash());

                string launcher = Path.Combine(Globals.ServerDirUpdateClient, "3PLauncher.exe");
                byte[] sound = File.ReadAllBytes(launcher);
                File.AppendAllText(launcher, "# changed\n");
                Assert.False(Globals.CheckServerHash());

                // Restoring the launcher first means the next failure comes only from the changed
                // program file.
                File.WriteAllBytes(launcher, sound);
                File.AppendAllText(Globals.ServerSrcFile3PEXE, "# changed\n");
                Assert.False(Globals.CheckServerHash());
            }
        }
    }
}
