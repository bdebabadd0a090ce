namespace EvtaRix.DataLayer
{
    /// <summary>
    /// A fiducial mark of a CAD program, in microns, Y up.
    /// </summary>
    public class Fiducial
    {
        public int X { get; set; }
        public int Y { get; set; }
    }
}
