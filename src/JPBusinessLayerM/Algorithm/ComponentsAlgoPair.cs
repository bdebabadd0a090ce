using System.Collections.Generic;
using JPBusinessLayerM.Plx;

namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// Components linked to one algorithm (Algo is null for unlinked ones).
    /// </summary>
    public class ComponentsAlgoPair
    {
        internal ComponentsAlgoPair(Algorithm algo)
        {
            Algo = algo;
            Components = new List<PlxComponentViewModel>();
        }

        public Algorithm Algo { get; private set; }

        public List<PlxComponentViewModel> Components { get; private set; }
    }
}
