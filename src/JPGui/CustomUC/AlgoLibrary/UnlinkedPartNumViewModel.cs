/*
 * Row model that pairs a display number and part number with a ComponentsAlgoPair and exposes how
 * many components the pair holds.
 */
using JPBusinessLayerM.Algorithm;

namespace JPGui.CustomUC.AlgoLibrary
{
    public class UnlinkedPartNumViewModel
    {
        private int _number;
        private string _partnum;
        private ComponentsAlgoPair _components;

        public UnlinkedPartNumViewModel(int number, string partnum, ComponentsAlgoPair components)
        {
            _number = number;
            _partnum = partnum;
            _components = components;
        }

        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public string Partnum
        {
            get { return _partnum; }
            set { _partnum = value; }
        }

        public int TotalComponents
        {
            // Counted from the pair on every read, so it follows changes to the component list.
            get { return _components.Components.Count; }
        }
    }
}
