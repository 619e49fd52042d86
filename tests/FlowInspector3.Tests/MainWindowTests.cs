using System;
using System.IO;
using Xunit;

namespace FlowInspector3.Tests
{
    /// <summary>
    /// The start's command line and the end-of-line argument checks. The refusals show a message
    /// (WPF), so only the checks' accepting and plain refusing paths run here.
    /// </summary>
    public class MainWindowTests
    {
        [Fact]
        public void CommandLineGivesTheDataFileOrTheEndOfLineArguments()
        {
            try
            {
                Utilities.ReadCommandLineArguments(new[] { @"C:\Data\DLNum123456_20240501_080000.dlf2" });
                Assert.Equal((@"C:\Data\DLNum123456_20240501_080000.dlf2", false), (Globals.ArgumentFile, Globals.ValidArgumentEOL_DoProcess));

                Utilities.ReadCommandLineArguments(new[] { "/EOL", "ftrtc", "com3", @"C:\EOL\results.txt" });
                Assert.Equal(("", true, "FTRTC", "COM3", @"C:\EOL\results.txt", ""),
                             (Globals.ArgumentFile, Globals.ValidArgumentEOL_DoProcess, Globals.ValidArgumentEOLType, Globals.ValidArgumentEOLCOMPort,
                              Globals.ValidArgumentEOLResultsPath, Globals.ValidArgumentEOLFirmwareVersionArgument));
            }
            finally
            {
                Globals.ValidArgumentEOL_DoProcess = false;
            }
        }

        [Fact]
        public void EndOfLineArgumentChecks()
        {
            Assert.All(new[] { "AG", "AGRTC", "FTRTC" }, type => Assert.True(Utilities.IsEOLProcessDataloggerTypeArgumentValid(type)));

            Globals.ValidArgumentEOL_COMPortsInSystemList = "COM1; COM12";
            try
            {
                Assert.True(Utilities.IsEOLProcessCOMPortArgumentValid("COM12"));
                Assert.All(new[] { "COM2", "COM", "COM01", "LPT1", "" }, port => Assert.False(Utilities.IsEOLProcessCOMPortArgumentValid(port)));
            }
            finally
            {
                Globals.ValidArgumentEOL_COMPortsInSystemList = "";
            }

            Assert.True(Utilities.IsEOLProcessDataloggerFirmwareVersionArgumentValid("CP-14276_04.10"));
            Assert.All(new[] { "", null, " ", "04.10\u00B5" }, version => Assert.False(Utilities.IsEOLProcessDataloggerFirmwareVersionArgumentValid(version)));

            // An earlier results file is deleted, and the test file is not left behind.
            string results = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(results, "StartedWithArgumentsReturnValue=0");
            Assert.True(Utilities.IsEOLProcessResultsFileArgumentValidForCreating_TestCreate(results));
            Assert.False(File.Exists(results));
        }
    }
}
