/*
 * Declares the EOL process stages, INIT through COMPLETE, and a step status that ends either valid
 * or in error.
 */
using System.Windows;
using Serilog;
using System.Windows.Controls;
using FlowInspector3.Properties;
using System.Net.Http;

namespace FlowInspector3
{
    public enum EOLProcessStates
    {
        INIT,
        SETUP,
        WAIT,
        DOWNLOAD,
        RESULTS,
        COMPLETE
    }

    public enum EOLStateSteps
    {
        INIT,
        WORKING,
        COMPLETE_VALID,
        COMPLETE_ERROR
    }

}
