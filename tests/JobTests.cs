/*
 * Runs a copy of the built 3PStart.exe through ClientRun once per job: the update, the hash
 * refusal, the folder check, the .NET check, the MDAC and Jet setup, old-version removal, a start
 * without a server, and the crash log. Each test asserts on what the run leaves behind: files in
 * the client folder, its HKLM and HKCU folders, the text of the windows it answered, and the
 * output of what it started.
 */
using System;
using System.IO;
using Xunit;

// the runs share one display and its clipboard
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace _3PStart.Tests
{
    // each job of 3PStart, run as a user starts it: a copy of the built 3PStart.exe in a client folder
    public class JobTests
    {
        /// <summary>
        /// The started DORMENIX prints this prefix followed by its folder; appending a version path
        /// checks which version ran.
        /// </summary>
        private const string Runs = "DORMENIX runs from ";

        /// <summary>
        /// The server's update files, which the client copy is compared against byte for byte.
        /// </summary>
        private static string ServerClientFile(ClientRun client, string name)
        {
            return Path.Combine(client.Server, "Update", "Client", name);
        }

        [Fact]
        public void Update_CopiesTheServersVersionInstallsMdacAndJetAndStartsDormenix()
        {
            using (var client = new ClientRun())
            {
                // Passing no captions means no window is expected: ClientRun already saved a valid
                // server path, the language and the shortcut.
                string output = client.Run();

                string version = Path.Combine(client.Dir, "Versions", "1.2.0");
                Assert.Equal(File.ReadAllBytes(ServerClientFile(client, "DORMENIX.exe")), File.ReadAllBytes(Path.Combine(version, "DORMENIX.exe")));
                Assert.True(File.Exists(Path.Combine(version, "version.nfo")));
                // The server's launcher becomes the client's DORMENIX.exe, while the program
                // itself goes into the version folder.
                Assert.Equal(File.ReadAllBytes(ServerClientFile(client, "3PLauncher.exe")), File.ReadAllBytes(Path.Combine(client.Dir, "DORMENIX.exe")));
                Assert.Contains(Runs + version, output);
                // Neither key is in the stub registry as laid out, so their presence shows that
                // the MDAC and Jet setups ran.
                Assert.True(File.Exists(Path.Combine(client.Hklm, "LocalMachine", "software", "microsoft", "dataaccess", "values.xml")));
                Assert.True(Directory.Exists(Path.Combine(client.Hklm, "LocalMachine", "software", "microsoft", "jet", "4.0")));

                // a second start finds the client identical and copies nothing
                File.WriteAllText(Path.Combine(version, "marker.txt"), "");
                Assert.Contains(Runs + version, client.Run());
                // The marker surviving shows that the folder was neither cleaned nor copied over
                // on the second start.
                Assert.True(File.Exists(Path.Combine(version, "marker.txt")));
            }
        }

        [Fact]
        public void UpdateRefused_WhenTheServersMd5DoesNotMatchItsFiles()
        {
            using (var client = new ClientRun())
            {
                // Changing the file after the server recorded its hashes makes the copied version
                // fail verification.
                File.AppendAllText(ServerClientFile(client, "DORMENIX.exe"), "# changed\n");

                // The caption is the English translation 29, which Program uses for the box it
                // shows on InstallationException.
                string output = client.Run("Impossible to update");

                Assert.Contains("The installation of DORMENIX is corrupt", client.Messages[0]);
                Assert.DoesNotContain(Runs, output);
            }
        }

        [Fact]
        public void SafeFolder_RefusesAServerFolderAndAStrangeFolder()
        {
            using (var server = new ClientRun())
            using (var strange = new ClientRun("Apps"))
            {
                // Two folders this test expects to be refused: one holding a DbConfig.xml, and one
                // named Apps with extra subfolders.
                File.WriteAllText(Path.Combine(server.Dir, "DbConfig.xml"), "");
                foreach (string dir in new[] { "a", "b", "c" })
                {
                    Directory.CreateDirectory(Path.Combine(strange.Dir, dir));
                }
                foreach (var client in new[] { server, strange })
                {
                    File.WriteAllText(Path.Combine(client.Dir, "notes.dat"), "");

                    string output = client.Run("Choose the correct directory");

                    // The unrelated file survives and no Versions folder appears, so the refusal
                    // came before any cleaning or copying.
                    Assert.True(File.Exists(Path.Combine(client.Dir, "notes.dat")));
                    Assert.False(Directory.Exists(Path.Combine(client.Dir, "Versions")));
                    Assert.DoesNotContain(Runs, output);
                }
            }
        }

        [Fact]
        public void DotNet_TooOldStopsBeforeTheUpdateAndWarnsOnceAWeek()
        {
            using (var client = new ClientRun())
            {
                string ndp = Path.Combine(client.Hklm, "LocalMachine", "software", "microsoft", "net framework setup", "ndp");
                // With v3.5 gone, v1.1.4322 is the only .NET key left for the check to find.
                Directory.Delete(Path.Combine(ndp, "v3.5"), true);
                Directory.CreateDirectory(Path.Combine(ndp, "v1.1.4322"));
                client.Lang = "nl_BE.UTF-8";

                client.Run("Check dotnet version");

                Assert.False(Directory.Exists(Path.Combine(client.Dir, "Versions")));
                // The check stores the date of its warning under LastUsedSettings; the next start
                // reads it back.
                Assert.Contains("DateUSERLastDotNetCheck", File.ReadAllText(Path.Combine(client.HkcuKeyDir("LastUsedSettings"), "values.xml")));

                // within the week the next start goes on without the message
                Assert.Contains(Runs, client.Run());
            }
        }

        [Fact]
        public void MdacAndJet_AnEmptyJetFolderGivesFileNotFound()
        {
            using (var client = new ClientRun())
            {
                // Without its only file the Jet package folder is empty, while the MDAC package
                // stays complete.
                File.Delete(Path.Combine(client.Server, "System", "Jet", "jet_setup.sh"));

                string output = client.Run("File not found");

                Assert.Contains("Install package for Jet not found", client.Messages[0]);
                // Jet was not installed but MDAC was, and the start still goes on to DORMENIX.
                Assert.False(Directory.Exists(Path.Combine(client.Hklm, "LocalMachine", "software", "microsoft", "jet")));
                Assert.True(Directory.Exists(Path.Combine(client.Hklm, "LocalMachine", "software", "microsoft", "dataaccess")));
                Assert.Contains(Runs, output);
            }
        }

        [Fact]
        public void OldVersions_TheOlderIsRemovedAndTheNewestKept()
        {
            using (var client = new ClientRun())
            {
                client.InstallVersion("1.0.0");
                string old = Path.Combine(client.Dir, "Versions", "1.0.0");
                // Old timestamps keep 1.0.0 from counting as recently used, so it is the one
                // removed.
                Directory.SetLastWriteTime(old, new DateTime(2020, 1, 1));
                Directory.SetLastAccessTime(old, new DateTime(2020, 1, 1));

                string output = client.Run();

                Assert.False(Directory.Exists(old));
                Assert.Contains(Runs + Path.Combine(client.Dir, "Versions", "1.2.0"), output);
            }
        }

        [Fact]
        public void StartDormenix_WithoutServerRunsTheClientsVersionOrSaysThereIsNone()
        {
            using (var client = new ClientRun())
            {
                client.SetHkcu("ServerPath", null);

                // Escape cancels the folder dialog, so withServer becomes false. The second window
                // is the error Program shows when the launcher file is absent.
                string output = client.Run("Browse For Folder", "DORMENIX automatic update - Client");

                Assert.Contains("No version of DORMENIX can be found", client.Messages[1]);
                Assert.DoesNotContain(Runs, output);

                client.InstallVersion("1.0.0");
                // The same cancelled start now finds the installed launcher and runs version
                // 1.0.0.
                Assert.Contains(Runs + Path.Combine(client.Dir, "Versions", "1.0.0"), client.Run("Browse For Folder"));
            }
        }

        [Fact]
        public void CrashLog_AnErrorDuringTheStartIsWrittenToTheClientFolder()
        {
            using (var client = new ClientRun())
            {
                // no .NET key at all in HKLM
                Directory.Delete(client.Hklm, true);
                // An empty HKLM makes the start fail with a NullReferenceException, which reaches
                // the general catch and is written by WriteErrors.
                Directory.CreateDirectory(client.Hklm);

                client.Run();

                // The log name carries today's date as yyyy_MM_dd.
                string log = Path.Combine(client.Dir, "LogCrash" + DateTime.Today.ToString("yyyy_MM_dd") + ".txt");
                Assert.Contains("Object reference not set to an instance of an object", File.ReadAllText(log));
            }
        }
    }
}
