using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace _3PStart.Tests
{
    /// <summary>
    /// Lays out a client folder holding a copy of the built 3PStart.exe, beside a copy of
    /// stubs/server, with its own HKCU (HOME) and HKLM (a copy of stubs/registry), and starts it
    /// under mono as a user would. The desktop shortcut is already there, so no question stops it.
    /// </summary>
    public sealed class ClientRun : IDisposable
    {
        public static readonly string RepoDir = FindRepoDir();
        public readonly string Root, Dir, Home, Hklm, Server;
        public string Lang;
        // the text of each window answered in the last run, as the window copies it (Ctrl+C)
        public readonly List<string> Messages = new List<string>();
        private readonly Dictionary<string, string> hkcu = new Dictionary<string, string>();

        public ClientRun(string folderName = "DORMENIX")
        {
            Root = Path.Combine(Path.GetTempPath(), "3pstart-" + Guid.NewGuid().ToString("N"));
            Dir = Path.Combine(Root, folderName);
            Home = Path.Combine(Root, "home");
            Hklm = Path.Combine(Root, "hklm");
            Server = Path.Combine(Root, "server");
            Directory.CreateDirectory(Dir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "3PStart.exe"), Path.Combine(Dir, "3PStart.exe"));
            CopyTree(Path.Combine(RepoDir, "stubs", "registry"), Hklm);
            CopyTree(Path.Combine(RepoDir, "stubs", "server"), Server);
            Directory.CreateDirectory(Path.Combine(Home, "Desktop"));
            File.WriteAllText(Path.Combine(Home, "Desktop", "Public contracts.lnk"), "");
            SetHkcu("LangCode", "EN");
            SetHkcu("ServerPath", Server);
        }

        public static void CopyTree(string source, string dest)
        {
            Directory.CreateDirectory(dest);
            foreach (string dir in Directory.GetDirectories(source))
            {
                CopyTree(dir, Path.Combine(dest, Path.GetFileName(dir)));
            }
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(dest, Path.GetFileName(file)));
            }
        }

        // a value of HKCU\Software\DORMENIX; null removes it
        public void SetHkcu(string name, string value)
        {
            if (value == null) hkcu.Remove(name); else hkcu[name] = value;
            string key = HkcuKeyDir("");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values>"
                + string.Concat(hkcu.Select(v => "<value name=\"" + v.Key + "\" type=\"string\">" + SecurityElement.Escape(v.Value) + "</value>"))
                + "</values>");
        }

        // the folder of a key under HKCU\Software\DORMENIX, as Mono keeps it
        public string HkcuKeyDir(string subKey)
        {
            return Path.Combine(Home, ".mono", "registry", "CurrentUser", "software", "dormenix", subKey.ToLower());
        }

        // lays out a launcher (the client's DORMENIX.exe) and a version folder, as an earlier update would
        public void InstallVersion(string version)
        {
            string client = Path.Combine(RepoDir, "stubs", "server", "Update", "Client");
            File.Copy(Path.Combine(client, "3PLauncher.exe"), Path.Combine(Dir, "DORMENIX.exe"), true);
            Directory.CreateDirectory(Path.Combine(Dir, "Versions", version));
            File.Copy(Path.Combine(client, "DORMENIX.exe"), Path.Combine(Dir, "Versions", version, "DORMENIX.exe"));
        }

        /// <summary>
        /// Starts the copy and answers each window, in order, by its caption: copies its text, then
        /// presses Escape. Returns what 3PStart and the programs it started printed.
        /// </summary>
        public string Run(params string[] captions)
        {
            Messages.Clear();
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, "3PStart.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            psi.EnvironmentVariables["HOME"] = Home;
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Hklm;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (Lang != null) psi.EnvironmentVariables["LANG"] = Lang;
            using (Process p = Process.Start(psi))
            {
                // read to the end: the launcher and DORMENIX write to the same pipe
                var output = p.StandardOutput.ReadToEndAsync();
                try
                {
                    foreach (string caption in captions)
                    {
                        string window = Xdotool("search --sync --name \"^" + Regex.Escape(caption) + "$\"").Split('\n')[0];
                        Thread.Sleep(500);
                        Xdotool("key --window " + window + " ctrl+c");
                        Messages.Add(ReadClipboard(caption));
                        Xdotool("key --window " + window + " Escape");
                    }
                    Assert.True(p.WaitForExit(60000), "3PStart did not end; answered: " + string.Join(" | ", Messages));
                }
                finally
                {
                    if (!p.HasExited) p.Kill();
                }
                Assert.True(output.Wait(30000), "what 3PStart started did not end");
                return output.Result;
            }
        }

        private static string Xdotool(string args)
        {
            string output = Tool("xdotool", args, 30000);
            Assert.True(output != null, "xdotool " + args + " did not answer in time");
            return output.Trim();
        }

        private static string ReadClipboard(string caption)
        {
            for (int i = 0; i < 10; i++)
            {
                string text = Tool("xclip", "-o -selection clipboard", 2000) ?? "";
                if (text.Contains(caption)) return text;
                Thread.Sleep(200);
            }
            return "";
        }

        // runs a tool and returns what it printed, or null when it did not end in time
        private static string Tool(string file, string args, int timeout)
        {
            var psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                p.StandardError.ReadToEndAsync();
                if (!p.WaitForExit(timeout))
                {
                    p.Kill();
                    return null;
                }
                return output.Result;
            }
        }

        private static string FindRepoDir()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
