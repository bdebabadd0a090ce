using EvtaRix.DataLayer;

namespace JPBusinessLayerM.Plx
{
    /// <summary>
    /// A fiducial of a loaded program and the board it belongs to (0 for a global fiducial).
    /// </summary>
    public class PlxFiducial
    {
        public int? BoardId { get; set; }
        public Fiducial Fiducial { get; set; }
    }
}
