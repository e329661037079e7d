using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the tests in a fresh folder, which holds Mono's machine registry, LocalApplicationData,
    /// the smslock store and the stand-ins' logs, with stubs/ on PATH. Mono reads
    /// MONO_REGISTRY_PATH once, at the process's first registry call, so every test that touches
    /// the registry calls Init first.
    /// </summary>
    static class TestEnv
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "solrolor-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnv()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            Environment.SetEnvironmentVariable("PATH", Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            Directory.SetCurrentDirectory(Root);
        }

        public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));

        /// <summary>
        /// The service starts that the net.exe stand-in has recorded, as soon as there are
        /// expected of them, else after three seconds.
        /// </summary>
        public static int ServiceStarts(int expected)
        {
            string log = Path.Combine(Root, "net.log");
            for (int waited = 0; ; waited += 100)
            {
                int count = File.Exists(log) ? File.ReadAllLines(log).Length : 0;
                if (count >= expected || waited >= 3000)
                    return count;
                System.Threading.Thread.Sleep(100);
            }
        }

        public static void Init()
        {
        }

        public static void DeleteKey(RegistryKey hive, string name)
        {
            Init();
            if (hive.OpenSubKey(name) != null)
                hive.DeleteSubKeyTree(name);
        }
    }
}
