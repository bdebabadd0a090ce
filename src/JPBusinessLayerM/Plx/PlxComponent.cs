using EvtaRix.DataLayer;

namespace JPBusinessLayerM.Plx
{
    /// <summary>
    /// A component of a loaded program: the stored component data.
    /// </summary>
    public class PlxComponent
    {
        public Component Component { get; set; }
    }
}
