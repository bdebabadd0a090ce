/*
 * Holds one row of an algorithm-assignment list: a row number, part number, shape code, reference
 * designator, device type, a list of algorithm names and a selection flag. Of these, only Number
 * raises PropertyChanged when set, so a bound view is told about renumbering but not about edits
 * to the other values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JPGui.CustomUC.AlgoLibrary
{
    public class AlgorithmAssignmentListViewModel : INotifyPropertyChanged
    {
        private int _number;
        private string _partNumber;
        private string _shapeCode;
        private string _refDes;
        private List<string> _algoList;
        private bool _isSelected;
        private string _deviceType;

        #region Constructor

        public AlgorithmAssignmentListViewModel(int number)
        {
            this._number = number;
            // Starting with an empty list lets callers add to AlgoList without a null check,
            // though the setter can still replace it with null.
            this._algoList = new List<string>();
            // New rows start selected until IsAlgorithmSelected is set to false.
            this._isSelected = true;
        }

        #endregion - Constructor

        #region Event Handler

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String info)
        {
            // With no subscribers the event is null, so this check skips raising it.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #region Properties

        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                NotifyPropertyChanged("Number");
            }
        }
        /// <summary>
        /// This setter raises no PropertyChanged, like every property below, so a bound view keeps
        /// the value it first read.
        /// </summary>
        public string PartNumbers
        {
            get { return _partNumber; }
            set { _partNumber = value; }
        }
        public string RefDes
        {
            get { return _refDes; }
            set { _refDes = value; }
        }
        public string ShapeCode
        {
            get { return _shapeCode; }
            set { _shapeCode = value; }
        }
        public string DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }
        public List<string> AlgoList
        {
            // Returns the held list itself, so adding or removing names through it changes this
            // row directly, with no notification.
            get { return _algoList; }
            set { _algoList = value; }
        }
        public bool IsAlgorithmSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        #endregion - Properties
    }
}
