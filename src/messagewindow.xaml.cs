/*
 * Shows a help window for the program's command-line usage. The help covers the argument string
 * received, the one-argument mode that opens a meter file, the five-argument EOL datalogger test
 * mode with its parameters, and the exit codes. The text is built once in the constructor and
 * placed in a single text block. Two Close handlers, one for command execution and one for
 * ordinary routed events, each report their entry, close the window, and log any exception instead
 * of letting it propagate.
 */
using System;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FlowInspector3
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow()
        {
            // InitializeComponent must run first so that TextBlock_ArgumentNotes exists when its
            // Text is assigned at the end.
            InitializeComponent();

            StringBuilder sSB = new StringBuilder();

            // The received argument string is shown at the top, followed by a blank line before
            // the usage notes.
            sSB.Append(Globals.ArgumentString + "\n\n");

            sSB.AppendLine("1 Argument: Automatically Open .DLF1 or .DLF2 File");
            sSB.AppendLine("--------------------------------------------------");
            sSB.AppendLine("The full path of the file is passed in as the first and only argument.");
            sSB.AppendLine("This is used by Windows to open a file that is double-clicked in Windows Explorer.\n");

            sSB.AppendLine("5 Arguments: Used by EOL to test a Datalogger");
            sSB.AppendLine("--------------------------------------------------");
            sSB.AppendLine("Example:");
            // Backslashes are doubled because this is a regular C# string literal, so the window
            // shows single backslashes.
            sSB.AppendLine("FlowInspector3.exe /EOL:0 /FW:CP-14276_04.10 /TYPE:AGRTC /COM:16 /RES:C:\\users\\user\\desktop\\eol-dataloggertest-results.csv\n");

            sSB.AppendLine("Parameters:");
            sSB.AppendLine("1. /EOL:N");
            sSB.AppendLine("  N is a flag indicating whether or not to run EOL in debugging mode.");
            sSB.AppendLine("  *  0: EOL Standard Mode; 1: EOL Debug Mode");
            sSB.AppendLine("2. /COM:NNN");
            sSB.AppendLine("  NNN is numeric between 1 and 255; the DataLogger COM port ## (ex '11') or COM port name (ex 'COM16')\n");

            sSB.AppendLine("3. /FW:String");
            sSB.AppendLine("  String is the Datalogger firmware version without the .HEX filename extension (ex 'CP-14276_04.10')\n");

            sSB.AppendLine("4. /TYPE:String");
            sSB.AppendLine("  String is the Type of Datalogger to test (ex 'AG')");
            sSB.AppendLine("  * Valid TYPE values: AG, AGRTC, FTRTC\n");

            sSB.AppendLine("5. /RES:String");
            sSB.AppendLine("  String is the full path in a writable directory to store the results of the datalogger test.");
            sSB.AppendLine("  *  If there are spaces in the filepath then the full filepath should be in quotes.");
            sSB.AppendLine("  *  It may not be valid for this file to be located on a network drive.");
            sSB.AppendLine("  Ex 1.  /RES:C:\\users\\user\\desktop\\eol-dataloggertest-results.csv");
            // The escaped quotes make the window show the path wrapped in quotation marks, as the
            // notes require for paths containing spaces.
            sSB.AppendLine("  Ex 2.  /RES:\"C:\\users\\Calibration Bench\\Documents\\2022 EOL Datalogger Testing\\EOL Datalogger Test Results.csv\"\n");

            sSB.AppendLine("NOTE: All 5 parameters are required, if any parameter is not found or is invalid the program will display this dialog and terminate.\n");
            sSB.AppendLine("Return Values");
            sSB.AppendLine("--------------------------------------------------");
            sSB.AppendLine("  0: Success/EOL Test Passed");
            sSB.AppendLine("  1: Invalid Command Line Argument(s)");
            sSB.AppendLine("  2: EOL COM Port Not Found");
            sSB.AppendLine("  3: EOL Datalogger Not Found");
            sSB.AppendLine("  4: EOL Datalogger Unable to Download Data");
            sSB.AppendLine("  5: EOL Datalogger Failed");

            TextBlock_ArgumentNotes.Text = sSB.ToString();
        }

        /// <summary>
        /// This overload takes ExecutedRoutedEventArgs, the shape of a command's Executed handler.
        /// The overload below takes RoutedEventArgs, the shape of a Click handler. Both do the same
        /// work.
        /// </summary>
        private void ButtonClose_Click(object sender, ExecutedRoutedEventArgs e)
        {
            string sCallPath = MethodBase.GetCurrentMethod().Name;
            // Reports the method name through Utilities.OutputFunction before closing.
            Utilities.OutputFunction(sCallPath);

            try
            {
                Close();
            }
            catch (Exception ex)
            {
                // A failure while closing is logged with the method name and swallowed, so the
                // exception does not reach the caller.
                LogFile.LogError(sCallPath, ex);
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            string sCallPath = MethodBase.GetCurrentMethod().Name;
            // Same entry reporting as the command overload, so both paths leave the same trace.
            Utilities.OutputFunction(sCallPath);

            try
            {
                Close();
            }
            catch (Exception ex)
            {
                LogFile.LogError(sCallPath, ex);
            }
        }
    }
}
