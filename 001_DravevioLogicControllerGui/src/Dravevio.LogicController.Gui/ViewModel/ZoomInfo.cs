using System;

namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// The zoom of the worksheets in percent: its range and the steps of the mouse wheel
    /// </summary>
    public static class ZoomInfo
    {
        public const int DefaultZoom = 100;
        public const int MinimumZoom = 25;
        public const int MaximumZoom = 400;
        private const int WheelStep = 10;

        public static bool ValueInRange(int zoom)
        {
            return zoom >= MinimumZoom && zoom <= MaximumZoom;
        }

        public static int IncreaseByWheel(int zoom)
        {
            return Math.Min(MaximumZoom, zoom + WheelStep);
        }

        public static int DecreaseByWheel(int zoom)
        {
            return Math.Max(MinimumZoom, zoom - WheelStep);
        }
    }
}
