using System.Runtime.InteropServices;
using System.Windows;

namespace Dravevio.LogicController.Gui.Behaviors
{
    /// <summary>
    /// The mouse pointer on the screen, read from the system: WPF's Mouse.GetPosition stands still while a drag and drop runs
    /// </summary>
    public static class Mouse
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point point);

        /// <summary>
        /// Screen coordinates from GetCursorPos; callers turn them into element coordinates with
        /// PointFromScreen.
        /// </summary>
        public static Point Position
        {
            get
            {
                var point = new Win32Point();
                GetCursorPos(ref point);
                return new Point(point.X, point.Y);
            }
        }
    }
}
