using System.Windows.Input;

namespace FlowInspector3
{
    /// <summary>
    /// The wait cursor over the whole program while it works on the UI thread.
    /// </summary>
    public static class UiServices
    {
        public static void SetBusyState()
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public static void ClearBusyState()
        {
            Mouse.OverrideCursor = null;
        }
    }
}
