/*
 * Runs the CheckWWANStatus program in-process against the test registry and reads back the
 * WWANActive value it leaves under the SolroLor key. Each test shapes the serial port map first.
 * In both cases the run must exit with 0 and record 1.
 */
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class CheckWWANStatusTests
    {
        const string SolroLorKey = @"SOFTWARE\Phoenix Technologies\ThinkVantage\SolroLor";
        const string SerialComm = @"HARDWARE\DEVICEMAP\SERIALCOMM";

        static int RunAndReadWWANActive()
        {
            // WWANActive is seeded with 0, so a 1 read afterwards can only have been written by
            // the run.
            Registry.LocalMachine.CreateSubKey(SolroLorKey).SetValue("WWANActive", 0, RegistryValueKind.DWord);
            var entry = Assembly.Load("CheckWWANStatus").EntryPoint;
            // The entry point is invoked with an empty argument array, and its return value must
            // be 0.
            Assert.Equal(0, entry.Invoke(null, new object[] { new string[0] }));
            return (int)Registry.LocalMachine.OpenSubKey(SolroLorKey).GetValue("WWANActive");
        }

        [Fact]
        public void WithoutSerialPortMapWWANIsRecordedInactive()
        {
            TestEnv.DeleteKey(Registry.LocalMachine, SerialComm);
            // Recreating the parent key leaves SERIALCOMM as the only missing key.
            Registry.LocalMachine.CreateSubKey(@"HARDWARE\DEVICEMAP");

            Assert.Equal(1, RunAndReadWWANActive());
        }

        [Fact]
        public void WhenNoMappedPortOpensAllThreeTriesFailAndWWANIsRecordedInactive()
        {
            TestEnv.DeleteKey(Registry.LocalMachine, SerialComm);
            RegistryKey map = Registry.LocalMachine.CreateSubKey(SerialComm);
            // Both mapped device paths name files that do not exist, so none of the ports can be
            // opened.
            map.SetValue(@"\Device\lnvomdm0", "/nonexistent/ttyWWAN0");
            map.SetValue(@"\Device\lnvocard0", "/nonexistent/ttyWWAN1");

            Assert.Equal(1, RunAndReadWWANActive());
        }
    }
}
