using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Points Mono's machine registry and LocalApplicationData at a fresh folder. Mono reads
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
