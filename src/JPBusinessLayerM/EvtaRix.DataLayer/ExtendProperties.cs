using System.Collections.Generic;

namespace EvtaRix.DataLayer
{
    /// <summary>
    /// The extended properties of a component (the .eplx data): header and value pairs.
    /// </summary>
    public class ExtendProperties
    {
        public List<ExtendProperty> ExtendPropertiesList { get; set; } = new List<ExtendProperty>();
    }
}
