namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// An inspection algorithm of the program database, mapped onto components by part number or
    /// device type.
    /// </summary>
    public class Algorithm
    {
        /// <summary>
        /// Width of the search window, in microns.
        /// </summary>
        public int SearchWidth { get; set; }

        /// <summary>
        /// Height of the search window, in microns.
        /// </summary>
        public int SearchHeight { get; set; }
    }
}
