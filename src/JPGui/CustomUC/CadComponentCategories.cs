using System.Collections.Generic;
using System.ComponentModel;

namespace JPGui.CustomUC
{
    /// <summary>
    /// A part number node of the CAD tree, holding its components' reference designators.
    /// </summary>
    public class CadComponentCategories : INotifyPropertyChanged
    {
        private bool _isExpanded;

        public CadComponentCategories(string name)
        {
            Name = name;
            RefDes = new List<CadComponentRefDesViewModel>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }

        public List<CadComponentRefDesViewModel> RefDes { get; private set; }

        /// <summary>
        /// Bound to the tree item's IsExpanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsExpanded"));
                    }
                }
            }
        }
    }
}
