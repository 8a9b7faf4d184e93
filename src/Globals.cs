/*
 * Shared static state and helpers for a client-side updater. It resolves a server folder stored
 * under HKEY_CURRENT_USER and local folders below the startup folder. It copies the server's
 * Update\Client tree into a Versions\<version> subfolder and checks the copy by comparing MD5
 * hashes with key=value entries in version.nfo. Errors collect in the static errors string through
 * AddErrors, and WriteErrors writes them to a dated crash log. All user text comes from an
 * in-memory translation table, so AddTranslations must run before any copy, delete or
 * version-check method that calls FindTranslation. CopyNewVersion ends by running
 * IsClientAndServerVersionIdentical again and, on a mismatch, uses CheckServerHash to pick its
 * error.
 */
using System;
using System.Data;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using System.Linq;
using System.Collections.Generic;
using _3PStart.Logic;
using System.Globalization;
using System.Net.NetworkInformation;

namespace _3PStart
{
    /// <summary>
    /// Every member is static, so errors, the progress counters, langCode, translationsTable and
    /// the cached debug and .NET values are shared by the whole process.
    /// </summary>
    public class Globals
    {
        #region constants
        // MDAC has to be at least 2.7
        public const float MinimalMDACVersion = 2.7f;
        #endregion
        #region system
        #region directory and file names
        //filenames
        public const string SystemFile3PEXE = "DORMENIX.exe";
        /// <summary>
        /// Name of the launcher as it sits in ServerDirUpdateClient. CopyNewVersion copies a server
        /// file with this name onto ClientSrcFile3PLauncherEXE, which is built from
        /// SystemFile3PEXE, so on the client the launcher carries the main executable's file name.
        /// Folder hashes leave any path ending in this name out.
        /// </summary>
        public const string SystemFile3PLauncherEXE = "3PLauncher.exe";
        /// <summary>
        /// CleanDirectory keeps this startup executable in ClientDir through FilesToKeep.
        /// GetMD5FromVersionFolder leaves it out of the folder hash unless addStartToIgnore is
        /// false.
        /// </summary>
        public const string SystemFile3PStartEXE = "3PStart.exe";
        public const string SystemFile3PStartpdb = "3PStart.pdb";
        /// <summary>
        /// CheckServerDir and IsSafeLocation look for these two database names and
        /// SystemFileDbConfig. In ServerDir they mark a valid server folder; in ClientDir they mark
        /// a folder that must not be used as the install location.
        /// </summary>
        public const string SystemFile3PMDB = "DORMENIX.mdb";
        public const string SystemFile3PDB3 = "DORMENIX.db3";
        /// <summary>
        /// Name of the key=value file that ReadVersionInfo parses. GetMD5FromVersionFolder drops
        /// every path ending in this name, so the file that records the hashes is not part of them.
        /// </summary>
        public const string SystemFileVersionInfo = "version.nfo";
        public const string SystemFileDbConfig = "DbConfig.xml";
        // module - only DORMENIX files
        public const string SystemDirectoryVersions = "Versions";
        /// <summary>
        /// Together with SystemDirectoryVersions, this name makes up DirsToKeep, so CleanDirectory
        /// and GetNumberOfFilesToClean leave both folders alone. GetMD5FromVersionFolder also skips
        /// any path that contains it.
        /// </summary>
        public const string SystemDirectoryBackup = "Backup";
        #endregion

        /// <summary>
        /// Key path under HKEY_CURRENT_USER. The trailing backslash lets RegPathLastUsedSettings
        /// add a subkey by plain concatenation, and GetLangCode treats a missing key as the first
        /// run.
        /// </summary>
        public static string RegPathMain3P = @"Software\DORMENIX\";
        public static string RegPathServerPath = "ServerPath";

        public static string RegStringUSERMPahts = "StringUSERMPahts";

        #region properties with paths
        #region server dirs and files
        /// <summary>
        /// Every server path property reads ServerDir, and so the registry, on each access. With no
        /// stored server path, ServerDir is "" and Path.Combine yields a relative path such as
        /// "Update", which file APIs resolve against the current directory.
        /// </summary>
        public static string ServerDirUpdate
        {
            get { return Path.Combine(Globals.ServerDir, "Update"); }
        }

        public static string ServerDirUpdateClient
        {
            get { return Path.Combine(Globals.ServerDirUpdate, "Client"); }
        }

        public static string ServerDirSystem
        {
            get { return Path.Combine(Globals.ServerDir, "System"); }
        }

        public static string ServerDirSystemMDAC
        {
            get { return Path.Combine(Globals.ServerDirSystem, "MDAC"); }
        }

        public static string ServerDirSystemJet
        {
            get { return Path.Combine(Globals.ServerDirSystem, "Jet"); }
        }

        public static string ServerSrcFile3PEXE
        {
            get { return Path.Combine(Globals.ServerDirUpdateClient, Globals.SystemFile3PEXE); }
        }

        public static string ServerSrcFile3PMDB
        {
            get { return Path.Combine(Globals.ServerDir, Globals.SystemFile3PMDB); }
        }

        public static string ServerSrcFile3PDB3
        {
            get { return Path.Combine(Globals.ServerDir, Globals.SystemFile3PDB3); }
        }

        public static string ServerSrcFileDBConfig
        {
            get { return Path.Combine(Globals.ServerDir, Globals.SystemFileDbConfig); }
        }

        /// <summary>
        /// version.nfo lies beside the client files on the server. GetValueFromVersionInfo reads
        /// its version, md5 and LauncherHash keys from this path.
        /// </summary>
        public static string ServerFileVersionInfo
        {
            get { return Path.Combine(Globals.ServerDirUpdateClient, Globals.SystemFileVersionInfo); }
        }
        #endregion

        #region client dirs and files

        // directory where DORMENIX is installed (local dir)
        public static string ClientDir
        {
            // Application.StartupPath is the folder of the running executable. Every client path,
            // the crash log location and the folder CleanDirectory empties therefore follow
            // wherever the startup executable was launched from.
            get { return Application.StartupPath; }
        }

        public static string ClientDirBackup
        {
            get { return Path.Combine(Globals.ClientDir, Globals.SystemDirectoryBackup); }
        }

        // the StartUp (3PStart.exe) depends on ClientDir
        public static string ClientSrcFile3PStartUpEXE
        {
            get { return Path.Combine(Globals.ClientDir, Globals.SystemFile3PStartEXE); }
        }

        // the DORMENIX.exe depends on ClientDir
        public static string ClientSrcFile3PLauncherEXE
        {
            // This points to SystemFile3PEXE in ClientDir, not to SystemFile3PLauncherEXE.
            // CopyNewVersion writes the server launcher here, and every launcher hash check reads
            // this file.
            get { return Path.Combine(Globals.ClientDir, Globals.SystemFile3PEXE); }
        }

        public static string ClientVersionsDir
        {
            get { return Path.Combine(Globals.ClientDir, Globals.SystemDirectoryVersions); }
        }

        /// <summary>
        /// A new set is built on each access, and its entries are upper-cased. Callers must
        /// upper-case a folder's last path part before calling Contains, as CleanDirectory and
        /// IsSafeLocation do.
        /// </summary>
        public static HashSet<string> DirsToKeep
        {
            get {
                return new HashSet<string>(new[] { Globals.SystemDirectoryBackup.ToUpper(), Globals.SystemDirectoryVersions.ToUpper() });
            }
        }

        /// <summary>
        /// The same upper-case rule applies here. These three top-level files survive
        /// CleanDirectory, and IsSafeLocation accepts an unusual folder only if all its files are
        /// among them.
        /// </summary>
        public static HashSet<string> FilesToKeep
        {
            get
            {
                return new HashSet<string>(new[] {
                    SystemFile3PEXE.ToUpper(),
                    SystemFile3PStartEXE.ToUpper(),
                    SystemFile3PStartpdb.ToUpper()
                });
            }
        }

        /// <summary>
        /// Error report built up by AddErrors and written by WriteErrors; "" means nothing has been
        /// recorded. No member of this class clears it after writing.
        /// </summary>
        public static string errors = "";
        #endregion

        #region server dir (read-write from registry)
        /// <summary>
        /// Stored as the ServerPath value under RegPathMain3P. The getter falls back to "" when the
        /// value is missing or unreadable. The setter trims first, so a null value throws
        /// NullReferenceException before the registry is touched, while registry failures are only
        /// logged.
        /// </summary>
        public static string ServerDir
        {
            get { return Globals.LoadRegistryStringValue(Globals.RegPathMain3P, Globals.RegPathServerPath, ""); }
            set { Globals.SaveRegistryStringValue(Globals.RegPathMain3P, Globals.RegPathServerPath, value.Trim()); }
        }
        #endregion
        #region update libraries / system files
        /// <summary>
        /// Returns the path of the first file found in ServerDirSystemMDAC, whatever its name. A
        /// missing folder gives "" silently. An existing but empty folder shows an error box on
        /// every read of this property and also gives "", which File.Exists in
        /// CheckUpdatePackageMDAC turns into false.
        /// </summary>
        public static string ServerSrcFileUpdateMDACEXE
        {
            get
            {
                string mdacPath = "";
                // get MDAC update package path
                if (Directory.Exists(Globals.ServerDirSystemMDAC))
                {
                    string[] sa = Directory.GetFiles(Globals.ServerDirSystemMDAC);
                    if (sa.Length > 0)
                    {
                        mdacPath = sa[0];
                    }
                    else
                    {
                        // Message 13 names the package through [VAR1] and message 14 names the
                        // folder through [VAR]. Replacing [VAR] first cannot alter [VAR1], because
                        // "[VAR]" is not a substring of "[VAR1]".
                        string mess2 = (FindTranslation(13) + "\n" + FindTranslation(14)).Replace("[VAR]", Globals.ServerDirSystemMDAC).Replace("[VAR1]", "MDAC");
                        string caption2 = FindTranslation(15);
                        MessageBox.Show(mess2, caption2, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                return mdacPath;
            }
        }

        /// <summary>
        /// Same lookup as ServerSrcFileUpdateMDACEXE, but for the Jet package folder and with "Jet"
        /// in the message.
        /// </summary>
        public static string ServerSrcFileUpdateJetEXE
        {
            get
            {
                string jetPath = "";
                // get Jet update package path
                if (Directory.Exists(Globals.ServerDirSystemJet))
                {
                    string[] sa = Directory.GetFiles(Globals.ServerDirSystemJet);
                    if (sa.Length > 0)
                    {
                        jetPath = sa[0];
                    }
                    else
                    {
                        string mess2 = (FindTranslation(13) + "\n" + FindTranslation(14)).Replace("[VAR]", Globals.ServerDirSystemJet).Replace("[VAR1]", "Jet");
                        string caption2 = FindTranslation(15);
                        MessageBox.Show(mess2, caption2, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                return jetPath;
            }
        }
        #endregion
        #endregion
        #endregion
        #region number separators
        /// <summary>
        /// Read once from the current culture when the class is initialised.
        /// GetParsableStringFromString writes it as the decimal mark, so float.Parse, which also
        /// uses the current culture, accepts the result; a culture change later in the process is
        /// not seen.
        /// </summary>
        public static string NumberSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        #endregion
        /// <summary>
        /// Progress counters used by CopyFile. NumberOfFilesToHandle is the total it divides by,
        /// and NumberOfFilesHandled goes up after each successful copy with progress on. This class
        /// never resets either one, so each run has to set both before copying.
        /// </summary>
        public static int NumberOfFilesToHandle = 0;
        public static int NumberOfFilesHandled = 0;
        /// <summary>
        /// While this is null, CopyFile neither counts nor reports progress, even when showProgress
        /// is true.
        /// </summary>
        public static ProgressForm progressForm = null;

        /// <summary>
        /// Set by GetLangCode. FindTranslation uses langCode as a column name of translationsTable,
        /// so it has to be NL, FR, EN or DE, which GetLangCode enforces.
        /// </summary>
        private static string langCode = "";
        private static string countryCode = "";

        /// <summary>
        /// Custom format used by ConvertDateTimeToString. In .NET custom formats "/" is replaced by
        /// the culture's date separator, so the stored text follows the current culture.
        /// </summary>
        public static string DateFormatShort1 = "dd/MM/yyyy";

        #region check if location is a good place to store DORMENIX
        /// <summary>
        /// Decides whether ClientDir may serve as the install folder, which CleanDirectory empties.
        /// The checks run in this order: a SaaS machine passes at once; a ClientDir equal to
        /// ServerDirUpdateClient fails; a folder holding either database file or SystemFileDbConfig
        /// fails; a folder whose own name, upper-cased, is the expected install folder name passes.
        /// Any other folder goes on to the file and subfolder tests below.
        /// </summary>
        public static bool IsSafeLocation()
        {
            // we don't want the startup path is the main source path
            string LastPartOfPath = GetLastPartOfPath(Globals.ClientDir);

            if (Globals.IsSaasInstallation)
            {
                return true;
            }

            // This is an exact, case-sensitive string comparison of the two full paths.
            if (Globals.ClientDir.Equals(Globals.ServerDirUpdateClient))
            {
                return false;
            }
            // File names are reduced to their last path part and upper-cased, so the Contains
            // checks against the upper-cased constants ignore letter case.
            var filesInDir = Directory.GetFiles(Globals.ClientDir)
                .Select(GetLastPartOfPath)
                .Select(file => file.ToUpper())
                .ToArray();
            // we don't want the startup path be the main source path
            if (filesInDir.Contains(Globals.SystemFile3PMDB.ToUpper())
             || filesInDir.Contains(Globals.SystemFile3PDB3.ToUpper())
             || filesInDir.Contains(Globals.SystemFileDbConfig.ToUpper()))
            {
                return false;
            }
            // main path should be called "DORMENIX" so the DORMENIX path should be 
            // - tha path "\\Program Files\DORMENIX" or
            // - directly on C:\ in folder \DORMENIX
            if (LastPartOfPath.ToUpper() != "DORMENIX")
            {
                // Reached only for a folder not named as expected. A folder with at most one file,
                // or with no subfolders, passes straight away. Otherwise, containing
                // SystemFile3PEXE passes, more than two subfolders fails, any subfolder other than
                // Backup or Versions fails, and any file outside FilesToKeep fails; anything else
                // passes. Example: 3PStart.exe and 3PStart.pdb with Backup and Versions passes,
                // but the same files with a Docs subfolder fail.
                var dirs = Directory.GetDirectories(Globals.ClientDir).Select(GetLastPartOfPath).Select(dir => dir.ToUpper()).ToArray();
                // seems to be a tricky code, because we don't have one file on root 
                if (filesInDir.Length > 1 && dirs.Length > 0)
                {
                    // okay, so only if
                    // A) there is a DORMENIX EXE file, then you can always do your thing
                    if (filesInDir.Contains(Globals.SystemFile3PEXE.ToUpper()))
                    {
                        return true;
                    }
                    // B) or we may assume that when there are MAX 2 dirs AND SOME files this must be a DORMENIX.exe being started from somewhere
                    if (dirs.Length > 2)
                    {
                        return false;
                    }
                    // additional checks - dirs MUST be from DORMENIX subfolders, otherwise we better return FALSE to be save
                    if (dirs.Except(Globals.DirsToKeep).Count() > 0)
                    {
                        return false;
                    }
                    // and files must be knows files as well
                    if (filesInDir.Except(Globals.FilesToKeep).Count() > 0)
                    {
                        return false;
                    }
                }
                return true;
            }
            return true;
        }
        #endregion

        #region other
        /// <summary>
        /// Builds one entry from the caption s, followed by the exception's message, source and
        /// stack trace on separate CRLF lines, and appends it to errors with blank lines between
        /// entries. ex must not be null, because its members are read without a check.
        /// </summary>
        public static void AddErrors(string s, Exception ex)
        {
            s = s + "\r\n" + "Message : " + ex.Message;
            s = s + "\r\n" + "Source : " + ex.Source;
            s = s + "\r\n" + "StackTrace : " + ex.StackTrace;
            if (errors == "")
            {
                errors = s;
            }
            else
            {
                errors = errors + "\r\n\r\n\r\n" + s;
            }
        }

        /// <summary>
        /// Appends errors, if there are any, to LogCrash&lt;date&gt;.txt in ClientDir using
        /// Encoding.Default, so every run on the same day adds to one file. After writing, the
        /// file's creation time is set to the current time. I/O exceptions here are not caught.
        /// </summary>
        public static void WriteErrors()
        {
            if (errors != "")
            {
                // GetDateStringFileSort gives year_month_day with a two-digit month and day, so
                // the log file names sort by date.
                string logFile = "LogCrash" + GetDateStringFileSort(DateTime.Today) + ".txt";
                logFile = Globals.ClientDir + @"\" + logFile;

                using (StreamWriter u = new StreamWriter(logFile, true, System.Text.Encoding.Default))
                {
                    u.Write(errors);
                }

                FileInfo l = new FileInfo(logFile);
                l.CreationTime = DateTime.Now;
            }
        }

        // returns true if Jet is installed on the PC
        public static bool CheckJet()
        {
            // b starts as true, so a registry read that throws is logged but still reports Jet as
            // present. Only a missing Jet 4.0 key under HKEY_LOCAL_MACHINE gives false.
            bool b = true;

            try
            {
                RegistryKey JetKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Jet\4.0");
                if (JetKey == null)
                {
                    b = false;
                }
            }
            catch (Exception ex)
            {
                Globals.AddErrors("CheckJet", ex);
            }

            return b;
        }


        // check if MDAC should be updated
        public static bool CheckMDAC()
        {
            // Returns true when the installed MDAC meets MinimalMDACVersion, so no update is
            // needed. Both the Version and FullInstallVer values must be at least three characters
            // long; their first three characters are parsed as floats, and either one reaching the
            // minimum is enough. Example: Version "2.81.1117.0" gives "2.8", parsed as 2.8, which
            // passes. A missing key gives false, and so does a non-string value, whose cast throws
            // and is logged.
            bool b = false;

            try
            {
                RegistryKey MDACKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\DataAccess");
                if (MDACKey != null)
                {
                    string v = (string)MDACKey.GetValue("Version", "");
                    string v2 = (string)MDACKey.GetValue("FullInstallVer", "");

                    if (v != "" && v.Length >= 3
                     && v2 != "" && v2.Length >= 3)
                    {
                        // GetStringFloat keeps the digits and the rightmost '.' or ',' and turns
                        // that mark into the culture's decimal separator. "2.7" therefore parses
                        // as 2.7 under both dot and comma cultures and equals the float constant
                        // exactly.
                        float f = Globals.GetStringFloat(v.Substring(0, 3));
                        float f2 = Globals.GetStringFloat(v2.Substring(0, 3));
                        if (f >= Globals.MinimalMDACVersion || f2 >= Globals.MinimalMDACVersion)
                        {
                            b = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.AddErrors("CheckMDAC", ex);
            }
            return b;
        }


        #region registry helpers
        /// <summary>
        /// Reads a string value from HKEY_CURRENT_USER. Because CreateSubKey is used, even a read
        /// creates keyPath when it is missing, so a read under RegPathMain3P that runs before
        /// GetLangCode makes GetLangCode find the key and skip its language dialog. A missing value
        /// returns defaultValue; a non-string value makes the cast throw, which is logged, and
        /// defaultValue is returned.
        /// </summary>
        public static string LoadRegistryStringValue(string keyPath, string subKey, string defaultValue)
        {
            string s = defaultValue;
            try
            {
                using (RegistryKey u = Registry.CurrentUser.CreateSubKey(keyPath))
                {
                    if (u != null)
                    {
                        s = (string)u.GetValue(subKey, defaultValue);
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.AddErrors("keypath= " + keyPath + ", subkey= " + subKey, ex);
            }
            return s;
        }

        /// <summary>
        /// Writes s as a string value, creating keyPath under HKEY_CURRENT_USER if needed. Failures
        /// such as missing rights are logged together with the value and are not thrown.
        /// </summary>
        public static void SaveRegistryStringValue(string keyPath, string subKey, string s)
        {
            try
            {
                using (RegistryKey u = Registry.CurrentUser.CreateSubKey(keyPath))
                {
                    if (u != null)
                    {
                        u.SetValue(subKey, s);
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.AddErrors("keypath= " + keyPath + ", subkey= " + subKey + ", s= " + s, ex);
            }
        }
        #endregion


        #region copy
        /// <summary>
        /// copies a file to a destination
        /// </summary>
        /// <param name="srcFile">source file</param>
        /// <param name="destSrcFile">destination file</param>
        public static void CopyFile(string srcFile, string destSrcFile, bool showProgress, bool errorAsWarning = false, bool overwrite = false)
        {
            // Copies srcFile to destSrcFile when the source exists and does nothing when it
            // doesn't. With overwrite false, the default, an existing destination makes File.Copy
            // throw an IOException. On failure the box shows message 18 and the file name, then 58
            // for an IOException or 56 for anything else. With errorAsWarning the box is a warning
            // with message 57 added, and the error is swallowed without being logged; otherwise an
            // error box appears, the error is logged and it is rethrown.
            if (File.Exists(srcFile))
            {
                try
                {
                    File.Copy(srcFile, destSrcFile, overwrite);
                    if (showProgress && Globals.progressForm != null)
                    {
                        Globals.NumberOfFilesHandled++;
                        // Percentage of files handled, rounded down and clamped to 0..100.
                        // Example: 3 of 8 files gives 37.5, floored to 37. More copies than
                        // NumberOfFilesToHandle, or a total of 0 (which divides to infinity),
                        // still end up inside the clamp.
                        int perc = (int)Math.Floor(((double)Globals.NumberOfFilesHandled / Globals.NumberOfFilesToHandle) * 100);
                        if (perc < 0) perc = 0;
                        if (perc > 100) perc = 100;
                        Globals.progressForm.UpdateProgressCopyNew(perc);
                    }
                }
                catch (Exception ex)
                {
                    string caption2 = Globals.FindTranslation(59);

                    string mess2 = Globals.FindTranslation(18) + System.IO.Path.GetFileName(srcFile);

                    // IOException covers file-in-use and destination-exists cases, and both get
                    // message 58. Access-denied errors arrive as UnauthorizedAccessException,
                    // which is not an IOException, and get message 56.
                    if (ex is System.IO.IOException)
                    {
                        mess2 = mess2 + "\r\n" + Globals.FindTranslation(58);
                    } else {
                        mess2 = mess2 + "\r\n" + Globals.FindTranslation(56);                    
                    }

                    if (errorAsWarning)
                    {
                        mess2 = mess2 + "\r\n\r\n" + Globals.FindTranslation(57);
                        MessageBox.Show(mess2, caption2, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBox.Show(mess2, caption2, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Globals.AddErrors(mess2, ex);
                        throw ex;
                    }
                }
            }
        }
        #endregion

        #region remove
        /// <summary>
        /// Deletes srcFile if it exists. On failure it shows message 20 with the file name under
        /// caption 21, logs the error and rethrows, so callers stop at the first undeletable file.
        /// </summary>
        public static void RemoveFile(string srcFile, bool showProgress)
        {
            if (File.Exists(srcFile))
            {
                try
                {
                    File.Delete(srcFile);
                }
                catch (Exception ex)
                {
                    string mess2 = Globals.FindTranslation(20) + System.IO.Path.GetFileName(srcFile);
                    string caption2 = Globals.FindTranslation(21);
                    MessageBox.Show(mess2, caption2, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Globals.AddErrors(mess2, ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Empties dir depth-first. Each subfolder is emptied and removed through
        /// RemoveDirectoryAndAllFilesInIt before the files at this level are deleted. The first
        /// failure stops the whole walk because both helpers rethrow; dir itself is kept.
        /// </summary>
        public static void RemoveAllFilesInDirectory(string dir, bool showProgress)
        {
            if (Directory.Exists(dir))
            {
                foreach (string subDir in Directory.GetDirectories(dir))
                {
                    RemoveDirectoryAndAllFilesInIt(subDir, showProgress, true);
                }
                foreach (string f in Directory.GetFiles(dir))
                {
                    RemoveFile(f, showProgress);
                }
            }
        }

        /// <summary>
        /// Directory.Delete without the recursive flag removes only an empty folder, so
        /// RemoveAllFilesInDirectory clears the contents first. trackErrors only decides whether a
        /// failure of this final delete is logged, and the failure is rethrown either way. Failures
        /// while clearing the contents are logged regardless, because the nested calls pass true
        /// and RemoveFile always logs.
        /// </summary>
        public static void RemoveDirectoryAndAllFilesInIt(string dir, bool showProgress, bool trackErrors = true)
        {
            if (Directory.Exists(dir))
            {
                Globals.RemoveAllFilesInDirectory(dir, showProgress);
                try
                {
                    Directory.Delete(dir);
                }
                catch (Exception ex)
                {
                    if (trackErrors)
                    {
                        Globals.AddErrors(Globals.FindTranslation(22) + dir, ex);
                    }
                    throw ex;
                }
            }
        }
        #endregion

        #region copy files
        // folders and files can be there, can be can be copied
        public static void CopyFilesFromRootToRoot(string rootDirSource, string rootDirDestination)
        {
	        // Recursively copies the tree under rootDirSource into rootDirDestination, folders
	        // first and then files, creating each destination folder; CreateDirectory does nothing
	        // if the folder exists. Files are copied with progress and without overwrite, so an
	        // existing destination file or any other copy failure stops everything with an
	        // exception after CopyFile's error box.
	        string destSubDir;

            var subDirs = Directory.GetDirectories(rootDirSource);
	        foreach(var sourceSubDir in subDirs)
            {
                destSubDir = Path.Combine(rootDirDestination, GetLastPartOfPath(sourceSubDir));
		        Directory.CreateDirectory(destSubDir);
		        CopyFilesFromRootToRoot(sourceSubDir, destSubDir);		
	        }

	        string destSrcFile;
            foreach(var srcFile in Directory.GetFiles(rootDirSource))
            {
		        destSrcFile = Path.Combine(rootDirDestination, Path.GetFileName(srcFile));
		        CopyFile(srcFile, destSrcFile, true); // will track errors
	        }
        }
        #endregion

        #region helpers
        // return the last part of the path (after the last backslash)
        public static string GetLastPartOfPath(string path)
        {
            // A trailing separator is ignored because empty entries are dropped, so "C:\DORMENIX\"
            // gives "DORMENIX". A path of only separators makes Last() throw.
            if(string.IsNullOrEmpty(path)) return "";
            return path.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries).Last();
        }

        /// <summary>
        /// Counts the files in dir and in all its subfolders. dirsToIgnore holds upper-case folder
        /// names and applies only to the direct subfolders of dir, because the recursive call does
        /// not pass it on. Example: with {BACKUP}, dir\Backup is skipped but dir\Sub\Backup is
        /// counted.
        /// </summary>
        public static int GetNumberOfFilesInDirAndSubDirs(string dir, HashSet<string> dirsToIgnore = null)
        {
            int n = Directory.GetFiles(dir).Length;

            foreach (string subDir in Directory.GetDirectories(dir))
            {
                if (dirsToIgnore == null || !dirsToIgnore.Contains(Globals.GetLastPartOfPath(subDir).ToUpper()))
                {
                    n += GetNumberOfFilesInDirAndSubDirs(subDir);
                }
            }
            return n;
        }

        /// <summary>
        /// Compares the machine's DNS domain name with one fixed domain; any exception from the
        /// network query counts as not SaaS. The value is computed again on each access.
        /// </summary>
        public static bool IsSaasInstallation
        {
            get {
                var isSaas = false;
                try
                {
                    var properties = IPGlobalProperties.GetIPGlobalProperties();
                    isSaas = properties.DomainName == "saas.3p.example";
                }
                catch { } // ignore any erros, better be save than sorry
                return isSaas;
            }
        }
        #endregion

        #region CLEAN directory
        /// <summary>
        /// Counts everything under ClientDir except the Backup and Versions folders. The top-level
        /// files listed in FilesToKeep are counted too, even though CleanDirectory keeps them.
        /// </summary>
        public static int GetNumberOfFilesToClean()
        {
            int n = Globals.GetNumberOfFilesInDirAndSubDirs(Globals.ClientDir, Globals.DirsToKeep);
            return n;
        }

        // removes all files in the directory (expect what is needed by this program)
        public static void CleanDirectory()
        {
            // Empties ClientDir apart from the DirsToKeep folders and the FilesToKeep files,
            // comparing names in upper case and deleting folders before files. It then calls
            // RemoveOldVersion with the server's current version, which deletes the Versions
            // subfolder of that version and no other. That step throws if version.nfo gives no
            // usable version, or throws VersionInUseException if that version's executable cannot
            // be deleted; the earlier deletions are not undone.
            var dirsToKeep = Globals.DirsToKeep;
            foreach (string subDir in Directory.GetDirectories(Globals.ClientDir).Select(GetLastPartOfPath))
            {
                if (!dirsToKeep.Contains(subDir.ToUpper()))
                {
                    Globals.RemoveDirectoryAndAllFilesInIt(Path.Combine(Globals.ClientDir, subDir), true, true);
                }
            }
            var filesToKeep = Globals.FilesToKeep;
            foreach (string f in Directory.GetFiles(Globals.ClientDir))
            {
                string filename = Path.GetFileName(f);
                if (!filesToKeep.Contains(filename.ToUpper()))
                {
                    RemoveFile(f, true);
                }
            }
            
            // next step: remove the older version(s)
            Globals.RemoveOldVersion(GetCurrentServerVersion());
        }

        /// <summary>
        /// Removes the specified version.
        /// </summary>
        /// <exception cref="VersionInUseException">Thrown when the version cannot be deleted because it's still being used.</exception>
        /// <param name="version">The version to remove.</param>
        private static void RemoveOldVersion(Version version)
        {
            // The folder name comes from Version.ToString(), the same form CopyNewVersion uses for
            // its folders. A missing folder is not an error.
            string versionPath = Path.Combine(ClientVersionsDir, version.ToString());
            if (!Directory.Exists(versionPath)) return;
            try
            {
                // Deleting the executable first works as a lock test: Windows does not let a
                // running executable be deleted, so a version in use fails here before anything
                // else is removed. File.Delete does not throw for a missing file, so a folder
                // without the executable is removed normally.
                File.Delete(Path.Combine(versionPath, SystemFile3PEXE));
            }
            catch (Exception)
            {
                throw new VersionInUseException(Globals.FindTranslation(60).Replace("[VAR]", version.ToString()) + "\n\n" + Globals.FindTranslation(58));            
            }
            // Failures while removing the rest of the folder are not logged, because trackErrors
            // is false, but they still propagate to the caller.
            Globals.RemoveDirectoryAndAllFilesInIt(versionPath, false, false);
        }

        /// <summary>
        /// Removes the previous version.
        /// </summary>
        /// <exception cref="VersionInUseException">Thrown when the version cannot be deleted because it's still being used.</exception>
        public static void RemoveOldVersions()
        {
            // Keeps only the last entry of GetAllLocalVersions, the most recently created folder,
            // and tries to remove the others from newest to oldest. Example: folders created in
            // the order 1.0, 1.1, 1.2 keep 1.2 and remove 1.1, then 1.0. Each failure,
            // VersionInUseException for a running version included, is ignored and the loop goes
            // on.
            if (!Directory.Exists(ClientVersionsDir)) return;
            var versions = Globals.GetAllLocalVersions();
            if (versions.Count() > 1)
            {
                for (int i = versions.Count() - 2; i >= 0; i--)
                {
                    try
                    {
                        RemoveOldVersion(versions[i]);
                    }
                    catch (Exception)
                    {
                        // we're happy here
                    }
                }
            }
        }

        public static List<Version> GetAllLocalVersions()
        {
            // Each subfolder name of Versions is parsed with new Version, so a folder whose name
            // is not a version string makes this throw. The list is sorted by folder creation
            // time, not by version number. That time is looked up through version.ToString(), so a
            // folder name must be in canonical form (1.2.0, not 1.02.0) for the lookup to reach
            // the same folder.
            return Directory.GetDirectories(Globals.ClientVersionsDir)
                .Select((path) => new Version(path.Split(Path.DirectorySeparatorChar).Last()))
                .OrderBy((version) => new DirectoryInfo(Path.Combine(Globals.ClientVersionsDir, version.ToString())).CreationTime)
                .ToList();
        }

        public static Version GetCurrentLocalVersion()
        {
            var versions = Globals.GetAllLocalVersions();
            // Last() throws InvalidOperationException when Versions has no subfolders; a missing
            // Versions folder makes GetDirectories throw even earlier.
            return versions.Last();
        }

        public static Version GetCurrentServerVersion()
        {
            try
            {
                // GetValueFromVersionInfo already logs and returns "" when the file or the version
                // key is missing. An empty string, or text new Version cannot parse, ends in the
                // exception with message 54 below, so callers get one exception for all these
                // cases.
                var versionString = GetValueFromVersionInfo("version", Globals.ServerFileVersionInfo);
                if (!string.IsNullOrEmpty(versionString)) return new Version(versionString);
            }
            catch (Exception)
            {
            }
            throw new Exception(Globals.FindTranslation(54));
        }

        // copies new version from server to a new version on the client
        public static void CopyNewVersion()
        {
            // Copies ServerDirUpdateClient into Versions\<server version>: subfolders recursively
            // first, then the top-level files. The folder may already exist, and because copies
            // don't overwrite, any file already there makes the copy throw. The server launcher is
            // handled separately. Finally IsClientAndServerVersionIdentical must pass, or an
            // InstallationException is thrown: message 55 when the server's own hashes disagree
            // with version.nfo, otherwise message 61.
            var currentServerVersion = Globals.GetCurrentServerVersion();
            var versionPathDest = Path.Combine(Globals.ClientVersionsDir, currentServerVersion.ToString());
            if (!Directory.Exists(versionPathDest))
            {
                Directory.CreateDirectory(versionPathDest);
            }

            foreach (var sourceSubDir in Directory.GetDirectories(Globals.ServerDirUpdateClient))
            {
                string destSubDir = Path.Combine(versionPathDest, GetLastPartOfPath(sourceSubDir));
                Directory.CreateDirectory(destSubDir);
                Globals.CopyFilesFromRootToRoot(sourceSubDir, destSubDir);
            }

            foreach (var filePath in Directory.GetFiles(Globals.ServerDirUpdateClient))
            {
                string fileName = Path.GetFileName(filePath);

                // check if new launcher is retrieved from server and if the local one must be updated
                if (fileName.ToUpper() == Globals.SystemFile3PLauncherEXE.ToUpper())
                {
                    // The server launcher is copied only when the content MD5 of the local one
                    // differs from LauncherHash in version.nfo. A missing local launcher hashes to
                    // "" and so differs, unless LauncherHash is missing too. The file goes to
                    // ClientSrcFile3PLauncherEXE, not into the version folder.
                    if (Globals.CreateMD5ForFile(Globals.ClientSrcFile3PLauncherEXE, false) != Globals.GetValueFromVersionInfo("LauncherHash", Globals.ServerFileVersionInfo))
                    {
                        string destSrcFile = Globals.ClientSrcFile3PLauncherEXE;
                        // Overwrite is on because a local launcher may already be there.
                        // errorAsWarning makes a failure, such as the file being in use, show a
                        // warning and let the copy go on; the launcher hash test in the final
                        // check still catches a launcher left unchanged.
                        Globals.CopyFile(filePath, destSrcFile, true, true, true);
                    }
                }
                else
                {
                    string destSrcFile = Path.Combine(versionPathDest, fileName);
                    Globals.CopyFile(filePath, destSrcFile, true);
                }
            }

            // check if everything went allright...
            if (!IsClientAndServerVersionIdentical())
            {
                // CheckServerHash tells a server folder that does not match its own version.nfo
                // apart from a copy that went wrong on this PC, so the user gets the message that
                // fits.
                if(!CheckServerHash())
                {
                    throw new InstallationException(Globals.FindTranslation(55));                  
                }
                throw new InstallationException(Globals.FindTranslation(61));
                
            }
            
            // don't delete the old version here as it might be still in use!
        }

        #endregion

        public static bool CheckServerDir()
        {
            // A server folder counts as valid when either database file or the database config
            // file exists directly in it.
            return File.Exists(Globals.ServerSrcFile3PMDB) || File.Exists(Globals.ServerSrcFile3PDB3) || File.Exists(Globals.ServerSrcFileDBConfig);
        }

        public static bool IsClientAndServerVersionIdentical()
        {
            try
            {
                // if client doesn't contain version folder = not identical
                if (!Directory.Exists(ClientVersionsDir))
                {
                    return false;
                }

                if (Directory.Exists(ClientVersionsDir))
                {
                    // Compares the most recently created local version folder with the server's
                    // version. Version's != compares values component by component, so 1.2 and
                    // 1.2.0 count as different. An empty Versions folder or an unreadable server
                    // version throws here; the catch below logs it with message 23 and returns
                    // false.
                    var currentClientVersion = Globals.GetCurrentLocalVersion();
                    var currentServerVersion = Globals.GetCurrentServerVersion();

                    // check if version from client is identical on that on the server
                    if (currentClientVersion != currentServerVersion)
                    {
                        return false;
                    }

                    // When LauncherHash is missing the launcher test is skipped, but
                    // GetValueFromVersionInfo still records the missing key in errors.
                    var launcherHash = Globals.GetValueFromVersionInfo("LauncherHash", Globals.ServerFileVersionInfo);
                    // check if hash from the DORMENIX.exe launcher can be read and if it's the same as our hash - if not update!
                    if (!string.IsNullOrEmpty(launcherHash) && Globals.CreateMD5ForFile(Globals.ClientSrcFile3PLauncherEXE, false) != launcherHash)
                    {
                        return false;
                    }

                    // The full folder hash is the last and slowest check, and it runs only after
                    // the version and the launcher already agree.
                    var versionPathSource = Path.Combine(Globals.ClientVersionsDir, currentClientVersion.ToString());

                    // check if the complete version folder is identical with the one on the server
                    return Globals.CheckClientWithServerHash(versionPathSource);
                }
                // not sure under which conditions execution goes below here, but leaving it in for compatibility :)
                else
                {
                    if (File.Exists(Globals.ClientSrcFile3PLauncherEXE))
                    {
                        if (File.Exists(Globals.ServerSrcFile3PEXE))
                        {
                            // check if the complete version folder is identical with the one on the server
                            return Globals.CheckClientWithServerHash(Application.StartupPath);
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.AddErrors(Globals.FindTranslation(23), ex);
            }
            return false;
        }

        public static bool HasLauncherHash()
        {
            // Reading a missing key adds an entry to errors as a side effect, so this check also
            // grows the crash log when version.nfo has no LauncherHash.
            return !string.IsNullOrEmpty(Globals.GetValueFromVersionInfo("LauncherHash", Globals.ServerFileVersionInfo));
        }

        // returns true if client md5 and version.nfo md5 are identical
        public static bool CheckClientWithServerHash(string clientPath)
        {
            // first check with md5 from new version.nfo file format/place
            var clientHashWithStart = Globals.GetMD5FromVersionFolder(clientPath);
            // Both passes compare against the same md5 entry. The first leaves
            // SystemFile3PStartEXE out of the hash and the second takes it in, so a folder without
            // that file produces the same hash twice; the second pass only matters when the file
            // is present.
            var versionNfoHash = Globals.GetValueFromVersionInfo("md5", Globals.ServerFileVersionInfo);
            if (clientHashWithStart == versionNfoHash)
            {
                return true; // all is OK, so hashes exist and are identical
            }

            // second check with md5 for older version.nfo file format (without startup included)
            var clientHashWithoutStart = Globals.GetMD5FromVersionFolder(clientPath, false);
            // compare to version.nfo
            return clientHashWithoutStart == versionNfoHash;
        }

        // returns true if the server is valid in its installation (launcher and update folder hash's must be identical)
        public static bool CheckServerHash()
        {
            // The server's launcher, hashed like the client launcher checks (content only).
            var serverLauncherHash = Globals.CreateMD5ForFile(Path.Combine(Globals.ServerDirUpdateClient, Globals.SystemFile3PLauncherEXE), false);
            // A missing LauncherHash gives "" along with a log entry, and "" never equals a
            // 32-character hash. A missing server launcher also hashes to "", so the two would
            // match each other.
            var versionNfoLauncherHash = Globals.GetValueFromVersionInfo("LauncherHash", Globals.ServerFileVersionInfo);
            if (serverLauncherHash != versionNfoLauncherHash)
            {
                return false;
            }

            // Hashes the server's Update\Client folder with the same exclusions as the client
            // side, with the start executable excluded by default, and compares the result with
            // the md5 entry.
            var serverVersionHash = Globals.GetMD5FromVersionFolder(Globals.ServerDirUpdateClient);
            var versionNfoVersionHash = Globals.GetValueFromVersionInfo("md5", Globals.ServerFileVersionInfo);
            return serverVersionHash == versionNfoVersionHash;
        }

        #region md5 hash
        private static string GetMD5FromVersionFolder(string path, bool addStartToIgnore = true)
        {
            // File exclusions are matched as upper-cased suffixes of the full path, so ".log" and
            // ".txt" drop files by extension and the file names drop any path ending in them.
            // Folder exclusions are matched as substrings of the full path. Backup and Temp
            // therefore drop every file whose path contains them anywhere, a file under a
            // Templates folder included.
            var excludedFiles = new List<string>() {
                Globals.SystemFileVersionInfo,
                ".log",
                ".txt",
                Globals.SystemFile3PLauncherEXE
            };
            if (addStartToIgnore) excludedFiles.Add(Globals.SystemFile3PStartEXE);
            
            return Globals.CreateMD5ForFolder(path, excludedFolders: new List<string>() { Globals.SystemDirectoryBackup, "Temp" }, excludedFiles: excludedFiles);
        }
                
        /// <summary>
        /// Builds one MD5 over all files under folder, taken in sorted full-path order. For each
        /// file, the lower-cased path relative to folder is fed in as UTF-8 and then the file's
        /// bytes, so renaming a file and editing it both change the hash. Example: with folder
        /// C:\X, the file C:\X\Sub\A.dll contributes "sub\a.dll" followed by its content.
        /// </summary>
        private static string CreateMD5ForFolder(string folder, List<string> excludedFolders = null, List<string> excludedFiles = null)
        {
            // The lists are upper-cased once here, so the filter below can compare them against
            // upper-cased paths.
            if (excludedFolders == null) excludedFolders = new List<string>();
            else excludedFolders = excludedFolders.Select((dir) => dir.ToUpper()).ToList();

            if (excludedFiles == null) excludedFiles = new List<string>();
            else excludedFiles = excludedFiles.Select((file) => file.ToUpper()).ToList();

            var filteredFiles = Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories)
                .Where((path) => !excludedFolders.Exists((exclFolder) => path.ToUpper().Contains(exclFolder)) && !excludedFiles.Exists((exclFile) => path.ToUpper().EndsWith(exclFile)))
                .OrderBy((path) => path).ToList();

            // Hashing is incremental: TransformBlock takes each chunk except the last file's
            // content, which goes through TransformFinalBlock to finish the hash. If the filter
            // leaves no files, the hash is never finished and md5.Hash has no value to read.
            var md5 = MD5.Create();
            for (int i = 0; i < filteredFiles.Count; i++)
            {
                String path = filteredFiles[i];

                // folder must not end with a separator. The +1 skips the separator after folder,
                // so a trailing one would cut the first letter off every relative path.
                string relativePath = path.Substring(folder.Length + 1);
                byte[] pathBytes = Encoding.UTF8.GetBytes(relativePath.ToLower());
                md5.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

                byte[] contentBytes = File.ReadAllBytes(path);
                if (i == filteredFiles.Count - 1)
                    md5.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
                else
                    md5.TransformBlock(contentBytes, 0, contentBytes.Length, contentBytes, 0);
            }

            // Converts the 16-byte digest to lower-case hex without dashes, for example bytes AB
            // 01 become "ab01". version.nfo values are compared with exactly this form.
            return BitConverter.ToString(md5.Hash).Replace("-", "").ToLower();
        }

        /// <summary>
        /// With addFilename the lower-cased file name is hashed in front of the content, so this
        /// value differs from a plain MD5 of the file. Launcher comparisons, CheckServerHash's
        /// among them, pass false. A missing file gives "".
        /// </summary>
        public static string CreateMD5ForFile(String file, bool addFilename = true)
        {
            if (!File.Exists(file)) return "";

            var md5 = MD5.Create();
            if (addFilename)
            {
                string filename = Path.GetFileName(file);
                byte[] pathBytes = Encoding.UTF8.GetBytes(filename.ToLower());
                md5.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);
            }

            // The whole file is read into memory and fed in as the final block, which finishes the
            // hash whether or not the file name was fed in first.
            byte[] contentBytes = File.ReadAllBytes(file);
            md5.TransformFinalBlock(contentBytes, 0, contentBytes.Length);

            return BitConverter.ToString(md5.Hash).Replace("-", "").ToLower();
        }
        #endregion

        #region version.nfo

        /// <summary>
        /// Looks key up ignoring case, since keys are lower-cased on both sides, and returns the
        /// raw value. Any failure, whether a missing file, a missing key or a repeated key in the
        /// file, is logged with message 52 naming the file, and "" is returned. ReadVersionInfo
        /// never stores an empty value, so "" always means the lookup failed.
        /// </summary>
        private static string GetValueFromVersionInfo(string key, string file)
        {
            try
            {
                // parse file for key
                string value;
                if (!ReadVersionInfo(file).TryGetValue(key.ToLower(), out value))
                {
                    // This English text appears only in the errors log, through the catch below.
                    throw new Exception(String.Format("The {0} doesn't contain a {1} key.", Path.GetFileName(file), key));
                }
                return value;
            }
            catch (Exception ex)
            {
                Globals.AddErrors(Globals.FindTranslation(52).Replace("[VAR]", file), ex);
            }
            return "";
        }

        private static Dictionary<string, string> ReadVersionInfo(string file)
        {
            // Parses key=value lines. Splitting on "=" drops empty parts, and only lines with
            // exactly two parts are kept: "md5=ab12" is stored, while "version=" and "=x" give one
            // part and "a=b=c" gives three, so all three are skipped. Keys are lower-cased but
            // values are not trimmed, so "version = 1.2" stores the key "version " with a trailing
            // space, which a lookup for "version" misses.
            var dict = new Dictionary<string, string>();

            // loop through version info lines
            string[] splitted = null;
            foreach (var txtLine in System.IO.File.ReadAllLines(file))
            {
                // get key / value from line
                splitted = txtLine.Split(new string[] {"="}, StringSplitOptions.RemoveEmptyEntries);
                // Dictionary.Add throws ArgumentException on a repeated key, so a file that
                // repeats any key makes every lookup through GetValueFromVersionInfo return "".
                if(splitted.Length == 2) dict.Add(splitted[0].ToLower(), splitted[1]);
            }

            return dict;
        }

        #endregion

        public static bool CheckUpdatePackageMDAC()
        {
            bool b = false;

            // Reading ServerSrcFileUpdateMDACEXE may show that property's error box. A returned ""
            // fails File.Exists, which gives false.
            if (File.Exists(Globals.ServerSrcFileUpdateMDACEXE))
            {
                b = true;
            }
            return b;
        }

        public static bool CheckUpdatePackageJet()
        {
            bool b = false;

            if (File.Exists(Globals.ServerSrcFileUpdateJetEXE))
            {
                b = true;
            }
            return b;
        }

        #endregion

        #region shortcut and conversions

        // maak op je bureaublad een snelkoppeling naar DORMENIX
        public static void CreateShortCut()
        {
            // Asks the user whether to put a desktop shortcut to 3PStart.exe in ClientDir, named
            // after translation 8. No question is asked when that .lnk already exists or when the
            // desktop path cannot be read.
            string sDesk = "";

            try
            {
                sDesk = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            catch
            {
                // this may fail
            }
            if (sDesk != "")
            {
                string newShortCutPath = sDesk + @"\" + Globals.FindTranslation(8) + ".lnk";
                if (File.Exists(newShortCutPath) == false)
                {
                    if (MessageBox.Show(Globals.FindTranslation(38), Globals.FindTranslation(37), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        try
                        {
                            // shortcutinfo opbouwen
                            string shortcutTarget = Globals.ClientDir + "\\3PStart.exe";
                            // WScript.Shell is used through late-bound COM reflection.
                            // CreateShortcut returns a shortcut object, its TargetPath is set, and
                            // Save writes the .lnk file. If the ProgID is not available or any
                            // call fails, the error box with messages 39 and 40 appears and the
                            // error is logged.
                            Type link = Type.GetTypeFromProgID("WScript.Shell");
                            object oSc = Activator.CreateInstance(link);
                            object o = link.InvokeMember("CreateShortcut", System.Reflection.BindingFlags.InvokeMethod, null, oSc, new object[] { newShortCutPath });
                            link.InvokeMember("TargetPath", System.Reflection.BindingFlags.SetProperty, null, o, new object[] { shortcutTarget });
                            link.InvokeMember("Save", System.Reflection.BindingFlags.InvokeMethod, null, o, null);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(Globals.FindTranslation(40), Globals.FindTranslation(39), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Globals.AddErrors("CreateShortCut", ex);
                        }
                    }
                }
            }
        }

        #region convert
        /// <summary>
        /// Scans s from its last character back to its first, keeping digits and minus signs.
        /// Unless isInteger, it also keeps the first '.' or ',' it meets, which is the rightmost
        /// one, and writes NumberSeparator in its place; everything else is dropped. Example in a
        /// comma culture: "1.234,5" keeps the ',' and drops the '.', giving "1234,5". With
        /// isInteger every separator is dropped, so "12.5" becomes "125".
        /// </summary>
        public static string GetParsableStringFromString(string s, bool isInteger)
        {
            string s2 = "";

            int i = s.Length;
            bool bDM = false;
            while (i > 0)
            {
                string sC = s[i - 1].ToString();
                if (sC == "0" || sC == "1" || sC == "2" || sC == "3" || sC == "4" || sC == "5" || sC == "6" || sC == "7" || sC == "8" || sC == "9" || sC == "-")
                {
                    s2 = sC + s2;
                }
                else if (isInteger == false)
                {
                    if (sC == "." || sC == ",")
                    {
                        if (bDM == false)
                        {
                            bDM = true;
                            s2 = Globals.NumberSeparator + s2;
                        }
                    }
                }
                i--;
            }

            return s2;
        }

        public static float GetStringFloat(string s)
        {
            float f = 0;
            // Text that float.Parse rejects, such as "1-2" (minus signs are kept wherever they
            // stand) or a lone separator, gives 0, and so does input with no digits at all. A
            // result of 0 can therefore also mean the text was not a number.
            string sParse = GetParsableStringFromString(s, false);
            if (sParse != "")
            {
                try
                {
                    f = float.Parse(sParse);
                }
                catch
                {
                    // we don't want anything here
                }
            }
            return f;
        }

        /// <summary>
        /// Formats a DateTime as year_month_day, padding month and day to two digits (month 3 and
        /// day 7 become 03 and 07), so file names sort by date. Any other object, null included,
        /// gives "".
        /// </summary>
        public static string GetDateStringFileSort(object odt)
        {
            string date = "";
            if (odt is DateTime)
            {
                DateTime dt = (DateTime)odt;
                string year = dt.Year.ToString();
                string month = "";
                if (dt.Month < 10)
                {
                    month = "0" + dt.Month;
                }
                else
                {
                    month = "" + dt.Month;
                }
                string day = "";
                if (dt.Day < 10)
                {
                    day = "0" + dt.Day;
                }
                else
                {
                    day = "" + dt.Day;
                }
                date = year + "_" + month + "_" + day;
            }
            return date;
        }
        #endregion

        #region parsers
        /// <summary>
        /// Splits sChildren on the whole string sep into an ArrayList. Example: "a;;b" with ";"
        /// gives a, "", b, or just a and b when removeEmpty is true.
        /// </summary>
        public static ArrayList LoadSubStrings(string sChildren, string sep, bool removeEmpty = false)
        {
            ArrayList list = new ArrayList();
            var splitter = removeEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None;
            list.AddRange(sChildren.Split(new[] { sep }, splitter));

            return list;
        }
        #endregion
        #endregion

        #region Translate
        /// <summary>
        /// Filled by AddTranslations and null until then, so a FindTranslation call made earlier
        /// throws NullReferenceException.
        /// </summary>
        static DataTable translationsTable = null;

        private static DataTable GetTranslationsTable()
        {
            // The table has an ID column, made the primary key by the UniqueConstraint below so
            // Rows.Find can look rows up by it, and one text column per language code that
            // langCode can hold.
            DataTable table = new DataTable("Translations");

            DataColumn column;

            // Create new DataColumn, set DataType, ColumnName 
            // and add to DataTable.    
            column = table.Columns.Add();
            column.ColumnName = "ID";
            column.DataType = Type.GetType("System.Int32");
            // The third argument, true, makes this the primary key. Adding a second row with the
            // same ID throws ConstraintException.
            UniqueConstraint TransKey = new UniqueConstraint("TransKey", new DataColumn[] { column }, true);
            table.Constraints.Add(TransKey);

            // Set other column properties.
            column.AllowDBNull = false;
            column.Unique = true;

            // Create second column.
            table.Columns.Add("NL");
            table.Columns.Add("FR");
            table.Columns.Add("EN");
            table.Columns.Add("DE");
            return table;
        }

        private static void GetLangCode()
        {
            // NL and BE are the defaults. Invalid values from the dialog or the registry fall back
            // to them below, and the result is written back on every call, which also creates
            // RegPathMain3P if it is missing.
            langCode = "NL";
            countryCode = "BE";
            string key = Globals.RegPathMain3P;
            RegistryKey Key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key);
            // The language dialog appears only when no DORMENIX key exists at all, that is, on
            // first run; the save at the end creates the key, so the dialog is not shown again.
            if (Key == null)
            {
                ChooseLangForm clf = new ChooseLangForm();
                clf.ShowDialog();
                langCode = clf.LangCode;
                countryCode = clf.CountryCode;
            }
            else
            {
                // Missing values default to NL and BE. LoadRegistryStringValue creates the key if
                // needed and logs any read errors.
                langCode = Globals.LoadRegistryStringValue(key, "LangCode", "NL");
                countryCode = Globals.LoadRegistryStringValue(key, "CountryCode", "BE");
            }

            // controle
            if (langCode == null || (langCode != "NL" && langCode != "FR" && langCode != "EN" && langCode != "DE"))
            {
                langCode = "NL";
            }
            if (countryCode == null || (countryCode != "BE" && countryCode != "FR" && countryCode != "DE" && countryCode != "GB"))
            {
                countryCode = "BE";
            }

            // save
            Globals.SaveRegistryStringValue(key, "LangCode", langCode);
            Globals.SaveRegistryStringValue(key, "CountryCode", countryCode);
        }

        public static void AddTranslations()
        {
            #region Translate
            // GetLangCode runs first and may show the language dialog, so the language column is
            // fixed before any FindTranslation call.
            GetLangCode();

            DataTable table = GetTranslationsTable();

            #region translations
            table.Rows.Add(new object[] { 1, "DORMENIX automatische update - Client", "Mise à jour automatique DORMENIX - Client", "DORMENIX automatic update - Client", "DORMENIX automatische update - Client" });
            table.Rows.Add(new object[] { 2, "Welkom bij DORMENIX automatische update !", "Bienvenue sur la mise à jour automatique de DORMENIX !", "Welcome to the DORMENIX automatic update !", "Welkom bij DORMENIX automatische update !" });
            table.Rows.Add(new object[] { 3, "Kies de locatie van de \"DORMENIX server map\" op het netwerk (bvb. L:\\DORMENIX\\Server)", 
                                               "Choisissez le \"Dossier principal DORMENIX\" sur le réseau (p.ex. L:\\DORMENIX\\Server)", 
                                               "Choose the location of the \"Main DORMENIX directory\" (i.e. L:\\DORMENIX\\Server)",
                                               "Kies de locatie van de \"DORMENIX server map\" op het netwerk (bvb. L:\\DORMENIX\\Server)" });
            table.Rows.Add(new object[] { 4, "Zoek in Windows Verkenner naar de \"DORMENIX server map\"", 
                                               "Cherchez dans l'Explorateur Windows après le \"Dossier principal DORMENIX\"", 
                                               "Look in Windows Explorer for the \"Main DORMENIX directory\"",
                                               "Zoek in Windows Verkenner naar de \"DORMENIX server map\"" });
            table.Rows.Add(new object[] { 5, "MDAC Installeren", "Installer MDAC", "Install MDAC", "MDAC Installeren" });
            table.Rows.Add(new object[] { 6, "Noodzakelijke component voor DORMENIX, die zich in de \"DORMENIX server map\" bevindt.", 
                                               "Composante indispensable à DORMENIX, qui se trouve dans le \"Dossier principal DORMENIX\".", 
                                               "Mandatory component for DORMENIX, which can be found in the \"Main DORMENIX directory\".", 
                                               "Noodzakelijke component voor DORMENIX, die zich in de \"DORMENIX server map\" bevindt." });
            table.Rows.Add(new object[] { 7, "Jet Installeren", "Installer Jet", "Install Jet", "Jet Installeren" });
            table.Rows.Add(new object[] { 8, "Overheids opdrachten", "Marchés publics", "Public contracts", "Overheids opdrachten" });
            table.Rows.Add(new object[] { 9, "OK", "OK", "OK", "OK" });
            table.Rows.Add(new object[] { 10, "Annuleren", "Annuler", "Cancel", "Annuleren" });
            table.Rows.Add(new object[] { 11, "DORMENIX werkt zichzelf bij", "DORMENIX se met à jour", "DORMENIX is updating itself", "DORMENIX werkt zichzelf bij" });
            table.Rows.Add(new object[] { 12, "Even geduld a.u.b. ...", "Patientez s.v.p. ...", "Please wait ...", "Even geduld a.u.b. ..." });
            table.Rows.Add(new object[] { 13, "Installatiebestand voor [VAR1] niet gevonden. Probeer de installatie van [VAR1] manueel uit te voeren.",
                                                "Fichier d'installation pour [VAR1] non trouvé. Essayez d'effectuer l'installation de [VAR1] manuellement.", 
                                                "Install package for [VAR1] not found. Try to install [VAR1] manually.", 
                                                "Installatiebestand voor [VAR1] niet gevonden. Probeer de installatie van [VAR1] manueel uit te voeren." });
            table.Rows.Add(new object[] { 14, "U kan het installatiebestand op het netwerk vinden in de map \"[VAR]\".", 
                                                "Vous trouverez le fichier d'installation sur le réseau, dans le dossier \"[VAR]\".",
                                                "You can find the install package on the network in the directory \"[VAR]\".", 
                                                "U kan het installatiebestand op het netwerk vinden in de map \"[VAR]\"." });
            table.Rows.Add(new object[] { 15, "Bestand niet gevonden", "Fichier non trouvé", "File not found", "Bestand niet gevonden" });
            table.Rows.Add(new object[] { 18, "Fout bij het kopiëren van bestand : ", "Erreur lors de la copie du fichier : ", "Error while copying file : ", "Fout bij het kopiëren van bestand : " });
            table.Rows.Add(new object[] { 19, "Fout bij kopiëren (onvoldoende rechten)", "Erreur lors de la copie (droits insuffisants)", "Error while copying (insufficient rights)", "Fout bij kopiëren (onvoldoende rechten)" });
            table.Rows.Add(new object[] { 20, "Fout bij het verwijderen van bestand : ", "Erreur lors de la suppression du fichier : ", "Error while deleting file : ", "Fout bij het verwijderen van bestand : " });
            table.Rows.Add(new object[] { 21, "Fout bij verwijderen (onvoldoende rechten)", "Erreur lors de la suppression (droits insuffisants)", "Error while deleting (insufficient rights)", "Fout bij verwijderen (onvoldoende rechten)" });
            table.Rows.Add(new object[] { 22, "Fout bij het verwijderen van directory : ", "Erreur lors de la suppression du dossier : ", "Error while deleting directory : ", "Fout bij het verwijderen van directory : " });
            table.Rows.Add(new object[] { 23, "Fout bij het controleren van huidige versie", "Erreur lors du contrôle de la version actuelle", "Error while checking the current version", "Fout bij het controleren van huidige versie" });
            table.Rows.Add(new object[] { 24, "Het bestand \"3PStart.exe\" is niet gekopiëerd in de juiste directory.", 
                                                    "Le fichier \"3PStart.exe\" n'est pas copié dans le dossier approprié.", 
                                                    "The file \"3PStart.exe\" is not copied into the corrrect directory.", 
                                                    "Het bestand \"3PStart.exe\" is niet gekopiëerd in de juiste directory." });
            table.Rows.Add(new object[] { 25, "U moet een nieuwe map \"DORMENIX\" aanmaken op de PC waarop u DORMENIX wenst te installeren.", 
                                                    "Vous devez créer un nouveau dossier \"DORMENIX\" sur votre PC à l'endroit où vous souhaitez installer DORMENIX.",
                                                    "You have to create a new directory \"DORMENIX\" on your PC where you can install DORMENIX.",
                                                    "U moet een nieuwe map \"DORMENIX\" aanmaken op de PC waarop u DORMENIX wenst te installeren." });
            table.Rows.Add(new object[] { 26, "Kies hiervoor best de map \"C:\\DORMENIX\".", "Choisissez de préférence le dossier \"C:\\DORMENIX\".", "DORMENIX recommends to choose the directory \"C:\\DORMENIX\".", "Kies hiervoor best de map \"C:\\DORMENIX\"." });
            table.Rows.Add(new object[] { 27, "In deze map moet u \"3PStart.exe\" kopiëren en opstarten.", 
                                                "Vous devez copier le fichier \"3PStart.exe\" dans ce dossier et le démarrer ensuite.",
                                                "In this directory you have to copy and run the file \"3PStart.exe\".",
                                                "In deze map moet u \"3PStart.exe\" kopiëren en opstarten."});
            table.Rows.Add(new object[] { 28, "Deze map mag initieel enkel het bestand \"3PStart.exe\" bevatten.",
                                                "Ce dossier ne peut comprendre initialement que le fichier \"3PStart.exe\".", 
                                                "Initially, this directory can only contain the file \"3PStart.exe\".", 
                                                "Deze map mag initieel enkel het bestand \"3PStart.exe\" bevatten." });
            table.Rows.Add(new object[] { 29, "Kan niet updaten", "Impossible de mettre à jour", "Impossible to update", "Kan niet updaten" });
            table.Rows.Add(new object[] { 30, "DORMENIX kan de nieuwe update niet kopiëren naar uw PC omdat u niet de juiste rechten hebt in de map [VAR].\nGelieve uw informaticadienst te contacteren.", 
                                                    "DORMENIX ne peut pas copier la nouvelle mise à jour sur votre PC parce que vous n'avez pas les droits requis dans le dossier [VAR].\nVeuillez contacter votre service informatique.", 
                                                    "DORMENIX cannot copy the new update to your PC because you don't have sufficient rights in the directory [VAR].\nPlease contact your system administrator", 
                                                    "DORMENIX kan de nieuwe update niet kopiëren naar uw PC omdat u niet de juiste rechten hebt in de map [VAR].\nGelieve uw informaticadienst te contacteren." });
            table.Rows.Add(new object[] { 31, "DORMENIX kan de nieuwe update niet kopiëren naar uw PC omdat u niet de juiste rechten hebt in de map [VAR1] of in de map [VAR2].\nGelieve uw informaticadienst te contacteren.", 
                                                    "DORMENIX ne peut pas copier la nouvelle mise à jour sur votre PC parce que vous n'avez pas les droits requis dans le dossier [VAR1] ou [VAR2].\nVeuillez contacter votre service informatique.",
                                                    "DORMENIX cannot copy the new update to your PC because you don't have sufficient rights in the directory [VAR1] or [VAR2].\nPlease contact your system administrator", 
                                                    "DORMENIX kan de nieuwe update niet kopiëren naar uw PC omdat u niet de juiste rechten hebt in de map [VAR1] of in de map [VAR2].\nGelieve uw informaticadienst te contacteren." });
            table.Rows.Add(new object[] { 32, "Geen versie van DORMENIX beschikbaar op de Server en op deze PC.\n3P kan niet opstarten.", 
                                                "Aucune version de DORMENIX n'est disponible sur le serveur ou sur ce PC.\n3P ne peut pas démarrer.", 
                                                "No version of DORMENIX can be found on the Server or on this PC.\n3P cannot start.", 
                                                "Geen versie van DORMENIX beschikbaar op de Server en op deze PC.\n3P kan niet opstarten." });
            table.Rows.Add(new object[] { 33, "Kies correct pad", "Choisissez le dossier correct", "Choose the correct directory", "Kies correct pad" });
            table.Rows.Add(new object[] { 34, "Installeer Jet", "Installez Jet", "Install Jet", "Installeer Jet" });
            table.Rows.Add(new object[] { 35, "Installeer MDAC", "Installez MDAC", "Install MDAC", "Installeer MDAC" });
            table.Rows.Add(new object[] { 36, "[VAR] install package niet gevonden, controleer de \"DORMENIX server map\" hierboven", 
                                                "[VAR] install package introuvable, contrôlez le \"Dossier principal DORMENIX\" ci-dessus", 
                                                "[VAR] install package not found, check the \"Main DORMENIX directory\" above",
                                                "[VAR] install package niet gevonden, controleer de \"DORMENIX server map\" hierboven" });
            table.Rows.Add(new object[] { 37, "Snelkoppeling naar DORMENIX maken ?", "Créer un raccourci vers DORMENIX ?", "Create shortcut to DORMENIX ?", "Snelkoppeling naar DORMENIX maken ?" });
            table.Rows.Add(new object[] { 38, "Wenst u een snelkoppeling naar DORMENIX aan te maken op uw bureaublad ?",
                                                "Voulez-vous créer un raccourci vers DORMENIX sur votre bureau ?", 
                                                "Do you want to create a shortcut to DORMENIX on your desktop ?", 
                                                "Wenst u een snelkoppeling naar DORMENIX aan te maken op uw bureaublad ?" });
            table.Rows.Add(new object[] { 39, "Aanmaken snelkoppeling mislukt", 
                                                "Impossible de créer le raccourci", 
                                                "Failed to create shortcut", 
                                                "Aanmaken snelkoppeling mislukt" });
            table.Rows.Add(new object[] { 40, "Maak de snelkoppeling manueel aan via een rechtermuisklik op het bestand \"3PStart.exe\".",
                                                "Créez le raccourci manuellement en utilisant le clic droit sur le fichier \"3PStart.exe\".", 
                                                "Create the shortcut manually by right-clicking on the file \"3PStart.exe\".", 
                                                "Maak de snelkoppeling manueel aan via een rechtermuisklik op het bestand \"3PStart.exe\"." });
            table.Rows.Add(new object[] { 41, "Controle versie dotNet", "Contrôle de la version dotNet", "Check dotnet version", "Controle versie dotNet" });
            table.Rows.Add(new object[] { 42, "U werkt niet met de meest recente versie van dotNet.",
                                                "Vous ne travaillez pas avec la dernière version de dotNet.",
                                                "You do not work with the latest dotnet version.",
                                                "U werkt niet met de meest recente versie van dotNet." });
            table.Rows.Add(new object[] { 43, "U kan DORMENIX verder gebruiken, maar wij raden u aan zo snel mogelijk de nieuwste versie te installeren.",
                                                "Vous pouvez continuer d'utiliser DORMENIX, mais nous conseillons d'installer la nouvelle version dotNet dès que possible.",
                                                "You can continue tu use DORMENIX, but we advise you to install the new dotnet version as soon as possible",
                                                "U kan DORMENIX verder gebruiken, maar wij raden u aan zo snel mogelijk de nieuwste versie te installeren." });
            table.Rows.Add(new object[] { 44, "Druk op “OK” om deze versie nu te downloaden vanop de website van Microsoft.", 
                                                "Appuyer “OK” pour télécharger cette version du site web de Microsoft", 
                                                "Click “OK” to download this version from the Microsoft website", 
                                                "Druk op “OK” om deze versie nu te downloaden vanop de website van Microsoft." });
            table.Rows.Add(new object[] { 45, "Bij problemen, gelieve uw IT-verantwoordelijke te raadplegen of wendt u tot de DORMENIX Helpdesk.",
                                                "En cas de problèmes, contactez votre responsable de l'informatique ou le Helpdesk DORMENIX.", 
                                                "If you have problems, contact you ICT responsible or contact the DORMENIX helpdesk.", 
                                                "Bij problemen, gelieve uw IT-verantwoordelijke te raadplegen of wendt u tot de DORMENIX Helpdesk." });
            table.Rows.Add(new object[] { 46, "Om DORMENIX te kunnen gebruiken, moet u de nieuwste dotnet versie installeren.",
                                                "Afin de pouvoir utiliser DORMENIX, vous devez installer la nouvelle version dotNet.",
                                                "To continue to use DORMENIX, you have to install the latest dotnet version.",
                                                "Om DORMENIX te kunnen gebruiken, moet u de nieuwste dotnet versie installeren." });
            table.Rows.Add(new object[] { 47, "U hebt onvoldoende rechten op de map DORMENIX, gelieve uw IT-dienst te contacteren.",
                                                "Vous n'avez pas les droits requis sur le dossier DORMENIX, veuillez contacter votre service informatique.",
                                                "Not enough rights on folder DORMENIX, please contact your system administrator",
                                                "U hebt onvoldoende rechten op de map DORMENIX, gelieve uw IT-dienst te contacteren." });
            table.Rows.Add(new object[] { 48, "Onvoldoende rechten", "Droits insuffisants", "Insufficient rights", "Onvoldoende rechten" });
            table.Rows.Add(new object[] { 49, "Kies een databank", "Choisissez une base de données", "Choose a database", "Kies een databank" });
            table.Rows.Add(new object[] { 50, "Er zijn meerdere databanken gevonden.", "Plusieurs bases de données ont été trouvées.", "Several databases have been found.", "Er zijn meerdere databanken gevonden." });
            table.Rows.Add(new object[] { 51, "Maak een keuze om verder te gaan", "Choissisez une base de données pour continuer", "Select the database of your choice", "Maak een keuze om verder te gaan" });
            table.Rows.Add(new object[] { 52, "Fout in [VAR]", "Erreur dans [VAR]", "Error in [VAR]", "Fout in [VAR]" });
            table.Rows.Add(new object[] { 53, "DORMENIX kan de nieuwe update niet kopiëren naar uw PC omdat u niet voldoende schijfruimte hebt in de map [VAR1].\nGelieve uw informaticadienst te contacteren.",
                                                "DORMENIX ne peut pas copier la nouvelle mise à jour sur votre PC parce que vous n'avez pas assez d'espace dans le dossier [VAR1].\nVeuillez contacter votre service informatique.",
                                                "DORMENIX cannot copy the new update to your PC because you don't have enough disk space in the directory [VAR1].\nPlease contact your system administrator",
                                                "DORMENIX kan de nieuwe update niet kopiëren naar uw PC omdat u niet voldoende schijfruimte hebt in de map [VAR1].\nGelieve uw informaticadienst te contacteren." });
            table.Rows.Add(new object[] { 54, "Geen versie informatie gevonden, gelieve de update opnieuw te installeren.",
                                                "Aucune information de version n'a été trouvée, veuillez réinstaller la dernière mise à jour.",
                                                "No version information was found, please reinstall the latest update.",
                                                "Geen versie informatie gevonden, gelieve de update opnieuw te installeren." });
            table.Rows.Add(new object[] { 55, "De installatie van DORMENIX is corrupt, gelieve de laatste update (opnieuw) te downloaden en te installeren.",
                                                "L'installation de DORMENIX est corrompue, veuillez télécharger (à nouveau) et réinstaller la dernière mise à jour.",
                                                "The installation of DORMENIX is corrupt, please (re)download the latest update and install it.",
                                                "De installatie van DORMENIX is corrupt, gelieve de laatste update (opnieuw) te downloaden en te installeren." });
            table.Rows.Add(new object[] { 56, "Mogelijks heeft u onvoldoende rechten om dit bestand te vervangen.",
                                                "Vous n'avez peut-être pas les droits suffisants pour remplacer ce fichier.",
                                                "You might have insufficient rights to replace this file.",
                                                "Mogelijks heeft u onvoldoende rechten om dit bestand te vervangen." });
            table.Rows.Add(new object[] { 57, "Indien dit probleem zich blijft voordoen, gelieve de DORMENIX helpdesk te contacteren.",
                                                "Si le problème persiste, veuillez contacter le helpdesk DORMENIX.",
                                                "Should this problem persist, please contact the DORMENIX helpdesk.",
                                                "Indien dit probleem zich blijft voordoen, gelieve de DORMENIX helpdesk te contacteren." });
            table.Rows.Add(new object[] { 58, "Het bestand is waarschijnlijk nog in gebruik door iemand anders.",
                                                "Le fichier est probablement encore utilisé par quelqu'un d'autre.",
                                                "The file is probably in use by another user",
                                                "Het bestand is waarschijnlijk nog in gebruik door iemand anders." });
            table.Rows.Add(new object[] { 59, "Fout bij kopiëren", "Erreur lors de la copie", "Error while copying", "Fout bij kopiëren" });
            table.Rows.Add(new object[] { 60, "Fout bij het verwijderen van de bestaande versie ([VAR]).",
                                                "Erreur lors de la suppression de la version existante ([VAR]).",
                                                "Error while removing the current version ([VAR]).",
                                                "Fout bij het verwijderen van de bestaande versie ([VAR])." });
            table.Rows.Add(new object[] { 61, "De update van DORMENIX is mislukt, probeer opnieuw door nogmaals op te starten.",
                                                "La mise à jour DORMENIX a échoué, essayez à nouveau en redémarrant.",
                                                "The update of DORMENIX failed, please try again by restarting",
                                                "De update van DORMENIX is mislukt, probeer opnieuw door nogmaals op te starten." });
            #endregion

            // The table is published only after it is completely filled. An ID that was never
            // added, such as 16 or 17, makes Rows.Find in FindTranslation return null and the
            // indexer throw NullReferenceException.
            translationsTable = table;
            #endregion
        }

        public static string FindTranslation(int i)
        {
            // Looks the ID up through the primary key and reads the column named by langCode;
            // AddTranslations must have run first.
            return translationsTable.Rows.Find(i)[langCode].ToString();
        }
        #endregion

        #region debug mode
        // debug mode
        static bool isModeSet = false;
        static bool isDebugMode = false;
        public static bool IsDebugMode
        {
            get
            {
                // Worked out on first access and cached: true when the startup folder path ends in
                // "Debug", compared case-sensitively.
                if (!isModeSet)
                {
                    isModeSet = true;
                    if (Application.StartupPath.EndsWith("Debug"))
                    {
                        isDebugMode = true;
                    }
                }
                return isDebugMode;
            }
        }
        #endregion

        #region usercheck
        private static string RegPathLastUsedSettings
        {
            // Subkey for per-user settings; CheckDotNetversion keeps the date of its last warning
            // here.
            get { return Globals.RegPathMain3P + @"LastUsedSettings\"; }
        }

        #region object/string
        public static object GetStringDateTime(string s, object defaultValue)
        {
            object od = defaultValue;
            if (s != "")
            {
                // Dots become slashes before DateTime.Parse, which uses the current culture. Empty
                // input returns defaultValue unchanged, and unparsable input falls back to it. A
                // null s throws on Replace, which is outside the try.
                s = s.Replace(".", "/");
                try
                {
                    od = DateTime.Parse(s);
                }
                catch
                {
                    od = defaultValue;
                }
            }
            return od;
        }

        public static string ConvertDateTimeToString(DateTime dt)
        {
            // Writes day, month and year in that order, joined by the current culture's date
            // separator.
            return dt.ToString(Globals.DateFormatShort1);
        }
        #endregion

        public static void OpenWebsite(string url)
        {
            if (!"".Equals(url))
            {
                try
                {
                    // Process.Start hands the URL to the shell, which opens it in the default
                    // handler; any failure is ignored.
                    Process.Start(url);
                }
                catch
                {
                    // we don't want anything here
                }
            }
        }

        /// <summary>
        /// Cache for GetDotNetVersion, where "" means not probed yet. Each probe by
        /// CheckDotNetversion sets it to non-empty text.
        /// </summary>
        static string dotNetVersion = "";
        public static string GetDotNetVersion()
        {
            // CheckDotNetversion(false) always probes, because !showWarning bypasses the weekly
            // limit, and it shows no warning.
            if (dotNetVersion.Equals(""))
            {
                Globals.CheckDotNetversion(false);
            }
            return dotNetVersion;
        }

        public static bool CheckDotNetversion(bool showWarning)
        {
            // Stays true on every path except the mandatory-update warning below, which sets it to
            // false.
            bool canUse3PWithoutUpdate = true;

            // can we do this check
            bool go = true;
            string keyl = "DateUSERLastDotNetCheck";
            // The last warning date is stored as text under RegPathLastUsedSettings. Missing or
            // unparsable text gives null, which lets the check run.
            object ol = Globals.GetStringDateTime(Globals.LoadRegistryStringValue(Globals.RegPathLastUsedSettings, keyl, ""), null);
            if (ol is DateTime)
            {
                DateTime dtl = (DateTime)ol;
                dtl = dtl.AddDays(7);
                // The check is skipped while the last date plus 7 days is still after today.
                // Example: a warning 3 days ago gives a date 4 days ahead, so there is no check;
                // one exactly 7 days ago gives today, CompareTo returns 0, and the check runs.
                if (dtl.CompareTo(DateTime.Today) > 0)
                {
                    go = false;
                }
            }

            // With showWarning false the probe runs regardless of the weekly limit, only to fill
            // dotNetVersion.
            if (go || !showWarning)
            {
                // frameworks
                RegistryKey Key_NetFramework = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");
                // Opens the NDP subkey of each listed framework. If the NDP key itself is missing,
                // Key_NetFramework is null and the next call throws NullReferenceException to the
                // caller.
                RegistryKey Net10Key = Key_NetFramework.OpenSubKey(@"v1.0.3705");
                RegistryKey Net11Key = Key_NetFramework.OpenSubKey(@"v1.1.4322");
                RegistryKey Net20Key = Key_NetFramework.OpenSubKey(@"v2.0.50727");
                RegistryKey Net30Key = Key_NetFramework.OpenSubKey(@"v3.0");
                RegistryKey Net35Key = Key_NetFramework.OpenSubKey(@"v3.5");

                // .NET 3.5
                if (Net35Key != null)
                {
                    // The highest version found wins. For 2.0 and later its Version value is added
                    // in parentheses, and a missing value leaves them empty, because concatenating
                    // null gives "".
                    dotNetVersion = "v3.5 (" + Net35Key.GetValue("Version")?.ToString() + ")";
                }
                // .NET 3.0
                else if (Net30Key != null)
                {
                    dotNetVersion = "v3.0 (" + Net30Key.GetValue("Version")?.ToString() + ")";
                }
                // .NET 2.0
                else if (Net20Key != null)
                {
                    dotNetVersion = "v2.0.50727 (" + Net20Key.GetValue("Version")?.ToString() + ")";
                }
                // .NET 1.1
                else if (Net11Key != null)
                {
                    dotNetVersion = "v1.1.4322";
                }
                // .NET 1.0
                else if (Net10Key != null)
                {
                    dotNetVersion = "v1.0";
                }
                else
                {
                    dotNetVersion = "MISSING";
                }             

                // The warning appears only when none of 2.0, 3.0 and 3.5 is present, that is when
                // only 1.x or no framework is installed.
                if (showWarning && Net35Key == null && Net30Key == null && Net20Key == null) // warn or check was earlier positive
                {
                    bool updateNow = false;

                    // After a fixed cut-off date the update becomes mandatory: message 46 replaces
                    // 43, the box offers only OK, the search page opens, and the method returns
                    // false.
                    if (DateTime.Today > new DateTime(2011, 2, 14))
                    {
                        updateNow = true;
                    }
                    
                    string messUpdt = Globals.FindTranslation(43); // U kan DORMENIX verder gebruiken, maar wij raden u aan zo snel mogelijk de nieuwste versie te installeren			        
                    if (updateNow)
                    {
                        messUpdt = Globals.FindTranslation(46); //Om DORMENIX te kunnen gebruiken, moet u de nieuwste dotnet versie installeren. 
                    }

                    string cap = Globals.FindTranslation(41); // Controle versie dotNet
                    string mess = Globals.FindTranslation(42) + "\n" +
                                messUpdt + "\n\n" +
                                Globals.FindTranslation(44) + "\n" +
                                Globals.FindTranslation(45); // Bij problemen, gelieve uw IT-verantwoordelijke te raadplegen of wendt u tot de DORMENIX Helpdesk.
                    
                    bool download = false;
                    if (updateNow)
                    {
                        canUse3PWithoutUpdate = false;
                        MessageBox.Show(mess, cap, MessageBoxButtons.OK);
                        download = true;
                    }
                    else
                    {
                        // Before the cut-off the user chooses: OK opens the search page, and
                        // Cancel continues with the method still returning true.
                        if (MessageBox.Show(mess, cap, MessageBoxButtons.OKCancel) == DialogResult.OK)
                        {
                            download = true;
                        }
                    }
                    if (download)
                    {
                        // Opens a web search for the framework download through OpenWebsite, which
                        // ignores any failure.
                        OpenWebsite(@"http://www.google.com/search?q=dotnet 2.0&btnI=I");
                    }

                    // The date is saved only when the warning was shown. A machine that has 2.0 or
                    // later is probed again on every call with showWarning true, because no date
                    // is ever stored for it.
                    Globals.SaveRegistryStringValue(Globals.RegPathLastUsedSettings, keyl, Globals.ConvertDateTimeToString(DateTime.Today));
                }
            }

            return canUse3PWithoutUpdate;
        }
        #endregion
    }
}
