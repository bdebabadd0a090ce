/*
 * Plain holder for the list of configured database paths and the currently selected one. It is
 * used as the combo box `DataContext`, and its setters only store values and raise no change
 * notifications.
 */
using System.Collections.Generic;
using JPBusinessLayerM.Application;

namespace JPGui.CommonUC
{
    public class V510PathViewModel
    {
        public V510PathViewModel()
        {

        }

        private List<V510Database> _v510Paths;
        public List<V510Database> V510Paths
        {
            get { return this._v510Paths; }
            set { this._v510Paths = value; }
        }

        private V510Database _selectedV510Path;
        public V510Database SelectedV510Path
        {
            get { return this._selectedV510Path; }
            set { this._selectedV510Path = value; }
        }
    }
}
