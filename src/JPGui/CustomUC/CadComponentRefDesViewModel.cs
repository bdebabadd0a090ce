/*
 * Wraps one component as a selectable tree node. The shown name is read from the component's
 * reference designator on each get. IsSelected raises PropertyChanged only when its value changes,
 * so setting it to its current value sends no notification.
 */
using System.ComponentModel;
using JPBusinessLayerM.Plx;

namespace JPGui.CustomUC
{
    /// <summary>
    /// A reference designator node of the CAD tree: one component.
    /// </summary>
    public class CadComponentRefDesViewModel : INotifyPropertyChanged
    {
        private bool _isSelected;

        public CadComponentRefDesViewModel(PlxComponentViewModel component)
        {
            Component = component;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PlxComponentViewModel Component { get; private set; }

        public string RefDesName
        {
            get { return Component.ReferenceDesignator; }
        }

        /// <summary>
        /// Bound to the tree item's IsSelected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    // Stored before PropertyChanged fires, so a handler that reads IsSelected sees
                    // the new value.
                    _isSelected = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                    }
                }
            }
        }
    }
}
