/*
 * Row model that pairs a display number and shape code with a ComponentsAlgoPair, and exposes the
 * algorithm's device name and component count for binding.
 */
using JPBusinessLayerM.Algorithm;

namespace JPGui.CustomUC.AlgoLibrary
{
    public class LinkByShapeCodeViewModel
    {
        private int _number;
        private string _shapeCode;
        private ComponentsAlgoPair _components;

        public LinkByShapeCodeViewModel(int number, string shapeCode, ComponentsAlgoPair components)
        {
            _number = number;
            _shapeCode = shapeCode;
            _components = components;
        }

        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public string ShapeCode
        {
            get { return _shapeCode; }
            set { _shapeCode = value; }
        }

        /// <summary>
        /// Read through the pair on each access rather than cached; a null pair makes these getters
        /// throw.
        /// </summary>
        public string AlgoName
        {
            get { return _components.Algo.DeviceName; }
        }

        public int TotalComponents
        {
            get { return _components.Components.Count; }
        }
    }
}
