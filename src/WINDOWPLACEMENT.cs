/*
 * Saves and restores window size, position and show state through the Win32 placement calls.
 * SavePlacement stores five integers as one comma-separated string per window type in
 * Globals.WindowPlacements, and ApplyPlacement parses them back, so both must keep the same field
 * order and invariant culture.
 */
using FlowInspector3.Properties;
using Serilog;
using System;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

namespace FlowInspector3
{
    /// <summary>
    /// Sequential layout keeps the fields in the native order the placement calls marshal, and
    /// length must hold the struct's marshalled size before either call.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// Restores and keeps each window's size, position and state between runs, through the
    /// native Get/SetWindowPlacement. The placements are kept by window type in
    /// Globals.WindowPlacements, which the settings file holds.
    /// </summary>
    public static class WindowPlacement
    {
        /// <summary>
        /// Show-state values for showCmd; ApplyPlacement uses them to turn a saved minimized state
        /// into normal.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// Applies the window's saved placement, if it has one. A window saved minimized comes back
        /// normal.
        /// </summary>
        public static void ApplyPlacement(Window window)
        {
            string ThisFuncName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                // Keyed by type name, so every window of one class shares a single saved
                // placement. With no entry, the window is left as it is.
                if (!Globals.WindowPlacements.TryGetValue(window.GetType().Name, out string saved))
                    return;
                // Expects showCmd,left,top,right,bottom; for example, "3,10,20,810,620" gives v =
                // [3,10,20,810,620]. Fewer than five parts or a non-integer throws, which the
                // catch logs, and the window keeps its current placement.
                int[] v = saved.Split(',').Select(p => int.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                // A saved 2 becomes 1, so the window never reopens minimized, while other values
                // such as 3 pass through unchanged.
                WINDOWPLACEMENT placement = new WINDOWPLACEMENT
                {
                    length = Marshal.SizeOf(typeof(WINDOWPLACEMENT)),
                    flags = 0,
                    showCmd = v[0] == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : v[0],
                    minPosition = new POINT { X = -1, Y = -1 },
                    maxPosition = new POINT { X = -1, Y = -1 },
                    normalPosition = new RECT { Left = v[1], Top = v[2], Right = v[3], Bottom = v[4] },
                };
                // WindowInteropHelper.Handle is zero until the native window exists, so this has
                // to run after the window's handle is created.
                SetWindowPlacement(new WindowInteropHelper(window).Handle, ref placement);
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, "Restoring placement of " + window.GetType().Name, ex);
            }
        }

        /// <summary>
        /// Keeps the window's current placement for the next ApplyPlacement.
        /// </summary>
        public static void SavePlacement(Window window)
        {
            string ThisFuncName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                // GetWindowPlacement, like SetWindowPlacement, asks for the length to be set first.
                WINDOWPLACEMENT placement = new WINDOWPLACEMENT { length = Marshal.SizeOf(typeof(WINDOWPLACEMENT)) };
                GetWindowPlacement(new WindowInteropHelper(window).Handle, ref placement);
                // Only the normal bounds and show state are kept; for a maximized window these are
                // the bounds it returns to when restored.
                RECT r = placement.normalPosition;
                Globals.WindowPlacements[window.GetType().Name] = FormattableString.Invariant($"{placement.showCmd},{r.Left},{r.Top},{r.Right},{r.Bottom}");
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, "Saving placement of " + window.GetType().Name, ex);
            }
        }
    }
}
