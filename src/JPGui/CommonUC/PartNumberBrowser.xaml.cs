/*
 * Lists the part numbers of a parsed PLX file that are not already in an ignore set, lets the user
 * tick them, and passes the ticked ones to the host through a delegate field. SetPlxParser must
 * run first, because it builds the list that the button and the select-all check box walk. The
 * list view shows a sorted copy of the same view model objects, so ticks made in the view and
 * select-all changes act on shared instances. PartNumberViewModel raises property-change
 * notifications so that rows refresh when IsSelected is set from code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JPBusinessLayerM.Plx;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Library;
using JPBusinessLayerM.Application;
using JPBusinessLayerM.Library.Matcher;
using System.ComponentModel;

namespace JPGui.CommonUC
{
    /// <summary>
    /// Interaction logic for PartNumberBrowser.xaml
    /// </summary>
    public partial class PartNumberBrowser : UserControl
    {
        private PlxFileParser _plxParser;
        private List<PartNumberViewModel> _partNumberList;
        /// <summary>
        /// Part numbers left out of the list; they are given by the caller and are never changed
        /// here.
        /// </summary>
        private HashSet<string> _ignoreSyncPartNumber;
        public PartNumberBrowser()
        {
            InitializeComponent();
            
        }

        public void SetPlxParser(PlxFileParser plxParser, HashSet<string> ignoreSyncPartNumber)
        {
            _plxParser = plxParser;
            _ignoreSyncPartNumber = ignoreSyncPartNumber;
            _partNumberList = new List<PartNumberViewModel>();
            // Numbers run from 1 over the kept entries in map order, skipping ignored ones, so
            // numbering has no gaps.
            int index = 1;
            foreach (var partCompMap in _plxParser.PartNumComponentMap)
            {
                if (_ignoreSyncPartNumber.Contains(partCompMap.Key) == false)
                {
                    _partNumberList.Add(new PartNumberViewModel(index, partCompMap.Key, partCompMap.Value));
                    index++;
                }
            }

            // The display is ordered by Partnum, so Number follows map order and not row order.
            // For example, map order A (ignored), C, B gives C=1 and B=2, which are shown as B(2)
            // then C(1).
            var sortedPartNumberList = _partNumberList.OrderBy(o => o.Partnum).ToList();

            this.ListView_PartNum.ItemsSource = sortedPartNumberList;
        }

        public delegate void EventHandler_OnPartnumSelected(HashSet<string> newIgnoreSyncPartNumber);
        public EventHandler_OnPartnumSelected Event_OnPartnumSelected;

        
        private void OnButtonClick_AddPartNum(object sender, RoutedEventArgs e)
        {
            // Holds only the newly ticked part numbers; the handler has to merge them with any
            // existing ignore set itself.
            HashSet<string> newIgnoreSyncPartNumber = new HashSet<string>();
            foreach (PartNumberViewModel partVM in _partNumberList)
            {
                if (partVM.IsSelected == true && newIgnoreSyncPartNumber.Contains(partVM.Partnum) == false)
                {
                    newIgnoreSyncPartNumber.Add(partVM.Partnum);
                }
            }

            if (Event_OnPartnumSelected != null)
            {
                Event_OnPartnumSelected(newIgnoreSyncPartNumber);
            }
        }

        /// <summary>
        /// Sets every row, including rows whose own check box was changed by hand; notification
        /// updates each row's check box.
        /// </summary>
        private void CheckBox_AllPartNum_Checked(object sender, RoutedEventArgs e)
        {
            foreach (PartNumberViewModel partVM in _partNumberList)
            {
                partVM.IsSelected = true;
            }
        }

        private void CheckBox_AllPartNum_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (PartNumberViewModel partVM in _partNumberList)
            {
                partVM.IsSelected = false;
            }
        }
    }

    /// <summary>
    /// Row model for one part number. Number, Partnum and IsSelected notify on set; Components has
    /// no setter.
    /// </summary>
    public class PartNumberViewModel : INotifyPropertyChanged
    {
        private bool _isSelected;
        private int _number;
        private string _partnum;
        private List<PlxComponentViewModel> _components;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public PartNumberViewModel(int number, string partnum, List<PlxComponentViewModel> components)
        {
            _isSelected = false;
            _number = number;
            _partnum = partnum;
            _components = components;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                NotifyPropertyChanged("Number");
            }
        }

        public string Partnum
        {
            get { return _partnum; }
            set
            {
                _partnum = value;
                NotifyPropertyChanged("Partnum");
            }
        }

        public List<PlxComponentViewModel> Components
        {
            get { return _components; }
        }

        public int TotalComponents
        {
            // Count of the component list given to the constructor; a null list makes this throw.
            get { return _components.Count; }
        }
    }
}
