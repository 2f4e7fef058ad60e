namespace WeltaRa.Utils.Image
{
    /// <summary>
    /// Sizes and limits for MarkedImageGenerator, in pixels unless said otherwise; the parameterless
    /// constructor gives the defaults.
    /// </summary>
    public class MarkedImageConfiguration
    {
        public MarkedImageConfiguration()
        {
            DrawingRectangleSize = 40;
            ImageTransperancy = 0.6f;
            KeyLengthLimit = 20;
            DndDeltaX = 50;
            DndDeltaY = 50;
            DrawingDndArrowLength = 30;
            DrawingDoubleClickCircleSize = 20;
        }

        /// <summary>
        /// Side of the numbered marker square.
        /// </summary>
        public int DrawingRectangleSize { get; set; }

        /// <summary>
        /// Opacity (0 to 1) of the screenshot under the markers.
        /// </summary>
        public float ImageTransperancy { get; set; }

        /// <summary>
        /// Longer key texts are cut and end with "...".
        /// </summary>
        public int KeyLengthLimit { get; set; }

        /// <summary>
        /// A drag and drop that moves more than DndDeltaX across and less than DndDeltaY down is
        /// drawn with horizontal arrows.
        /// </summary>
        public int DndDeltaX { get; set; }
        public int DndDeltaY { get; set; }

        public int DrawingDndArrowLength { get; set; }

        public int DrawingDoubleClickCircleSize { get; set; }
    }
}
