/*
 * Checks the two logging paths. Log writes to its file only when LogEnabled allows it, and EvtLog
 * writes through Mono's event log, redirected to files in a test folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Phoenix.Utils;
using Xunit;

namespace Tests
{
    public class LogTests
    {
        // Runs in a fresh AppDomain, so Log's static constructor reads LogEnabled = 1.
        static void WriteInfoWithLoggingEnabled()
        {
            Registry.SetValue((string)AppDomain.CurrentDomain.GetData("key"), "LogEnabled", 1, RegistryValueKind.DWord);
            Log.WriteLog(LogLevel.Info, "provisioning started");
            AppDomain.CurrentDomain.SetData("file", Log.LogFileFullPath);
        }

        [Fact]
        public void WriteLogAppendsUtf16InfoLineWhenEnabledInRegistry()
        {
            TestEnv.Init();
            // The new domain copies this domain's setup so it can load the same assemblies. Data
            // travels through SetData and GetData because DoCallBack takes only a static method
            // with no arguments.
            AppDomain domain = AppDomain.CreateDomain("log", null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("key", Log.RegistryLogKey);
            domain.DoCallBack(WriteInfoWithLoggingEnabled);
            string file = (string)domain.GetData("file");
            // The path is read out before Unload, since the domain's data is gone afterwards.
            AppDomain.Unload(domain);

            // Encoding.Unicode decodes the file as UTF-16 little-endian.
            string text = Encoding.Unicode.GetString(File.ReadAllBytes(file));
            Assert.Contains("[Info]", text);
            Assert.Contains("Message: provisioning started", text);
        }

        [Fact]
        public void EvtLogWritesErrorEntryWithIdAndIgnoresEmptySource()
        {
            string folder = Path.Combine(TestEnv.Root, "eventlog");
            // The local: form makes Mono store each event log as a folder of entry files under
            // this path.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);

            new EvtLog().LogError("no source", 3);
            // An EvtLog with no source must write nothing, so not even the Application folder may
            // appear.
            Assert.False(Directory.Exists(Path.Combine(folder, "Application")));

            new EvtLog("SolroLor").LogError("lock phrase store failed", 7);
            string[] entries = Directory.GetFiles(Path.Combine(folder, "Application"));
            Assert.Single(entries);
            string entry = File.ReadAllText(entries[0]);
            // The trailing newline stops 7 from matching the start of a longer id.
            Assert.Contains("InstanceID: 7\n", entry);
            Assert.Contains("EntryType: " + (int)EventLogEntryType.Error + "\n", entry);
            Assert.Contains("lock phrase store failed", entry);
        }
    }
}
