/*
 * Plain data holder that pairs a component view model with a gantry position, plus two strings for
 * a mapping instruction and a header.
 */
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;

namespace JPGui.CustomUC.MultipleBoard
{
    public class ComponentGantryPair
    {
        public PlxComponentViewModel Component { get; set; }
        public CartesianPoint GantryPosition { get; set; }
        
        public string MappingInstruction { get; set; }
        public string MappingHeader { get; set; }
        public ComponentGantryPair()
        {
        }
    }
}
