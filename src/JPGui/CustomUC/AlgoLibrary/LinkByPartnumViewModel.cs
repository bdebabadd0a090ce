/*
 * Row view model for linking by part number. It carries a settable number and part number
 * alongside a ComponentsAlgoPair. AlgoName and TotalComponents read through to that pair on every
 * access rather than caching, so they reflect the pair's current algorithm and component list.
 */
using JPBusinessLayerM.Algorithm;

namespace JPGui.CustomUC.AlgoLibrary
{
    public class LinkByPartnumViewModel
    {
        private int _number;
        private string _partnum;
        private ComponentsAlgoPair _components;

        public LinkByPartnumViewModel(int number, string partnum, ComponentsAlgoPair components)
        {
            _number = number;
            _partnum = partnum;
            _components = components;
        }
        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
            }
        }

        public string AlgoName
        {
            get
            {
                return _components.Algo.DeviceName;
            }
        }

        public string Partnum
        {
            get
            {
                return _partnum;
            }
            set
            {
                _partnum = value;
            }
        }

        public int TotalComponents
        {
            get
            {
                // The count comes straight from the pair's component list.
                return _components.Components.Count;
            }
        }
    }

}
