/*
 * View model for one row of an algorithm conflict list. It holds a row number, three conflict
 * counts, a list of algorithm-program pairs and an optional conflicting algorithm. Both
 * constructors end by comparing the first pair's algorithm with every later pair, which fills the
 * identical and different totals once. Several properties read or write the first pair directly,
 * so they need a non-empty list. Most setters raise PropertyChanged, but ConflictAlgo and
 * OcvOptionValue do not.
 */
using JPBusinessLayerM.Algorithm;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JPGui.CustomUC.AlgoLibrary
{
    public class AlgoConflictListViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null when the five-argument constructor is used. IsConflictAlgoSelected and
        /// OcvOptionValue dereference it, so they need the six-argument constructor or an earlier
        /// ConflictAlgo assignment.
        /// </summary>
        private ConflictAlgorithm _conflictAlgo;
        private int _number;
        private List<AlgorithmProgramPair> _algos;
        private int _deviceConflict;
        private int _partNumConflict;
        private int _ocvConflict;
        /// <summary>
        /// The two totals are only filled during construction and have no setters. Later edits to
        /// the list do not change them.
        /// </summary>
        private int _totalIdenticalAlgo;
        private int _totalDifferentAlgo;
        /// <summary>
        /// Neither constructor sets this field, so it starts at 0 until OcvOptionValue is assigned.
        /// </summary>
        private int _ocvOptionValue;

        #region Constructor

        /// <summary>
        /// For Algorithm Library Dialog use only.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="algos"></param>
        public AlgoConflictListViewModel(int number, int deviceConflict, int partNumConflict, int ocvConflict, List<AlgorithmProgramPair> algos)
        {
            _number = number;
            _algos = algos;
            _deviceConflict = deviceConflict;
            _partNumConflict = partNumConflict;
            _ocvConflict = ocvConflict;
            // These counters must start at zero because GenerateComparisonCount only increments
            // them.
            _totalIdenticalAlgo = 0;
            _totalDifferentAlgo = 0;
            _conflictAlgo = null;
            GenerateComparisonCount();
        }

        /// <summary>
        /// For Algorithm Library Dialog use only.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="algos"></param>
        /// <param name="conflictAlgo"></param>
        public AlgoConflictListViewModel(int number, int deviceConflict, int partNumConflict, int ocvConflict, List<AlgorithmProgramPair> algos, ConflictAlgorithm conflictAlgo)
        {
            _number = number;
            _algos = algos;
            _deviceConflict = deviceConflict;
            _partNumConflict = partNumConflict;
            _ocvConflict = ocvConflict;
            _totalIdenticalAlgo = 0;
            _totalDifferentAlgo = 0;
            _conflictAlgo = conflictAlgo;
            GenerateComparisonCount();
        }

        #endregion

        #region Properties

        public ConflictAlgorithm ConflictAlgo
        {
            get { return _conflictAlgo; }
            set { _conflictAlgo = value; }
        }

        /// <summary>
        /// This is for conflict resolution and will set the 1st algo's selection value.
        /// </summary>
        public bool IsAlgorithmSelected
        {
            // Works on the selection flag of the first pair's Algorithm object itself, so a change
            // here is seen by any other holder of that object. An empty list throws here.
            get { return _algos[0].Algo.IsSelected; }
            set
            {
                _algos[0].Algo.IsSelected = value;
                NotifyPropertyChanged("IsAlgorithmSelected");
            }
        }

        public bool IsConflictAlgoSelected
        {
            // Throws when _conflictAlgo is null.
            get { return _conflictAlgo.IsSelected; }
            set
            {
                _conflictAlgo.IsSelected = value;
                NotifyPropertyChanged("IsConflictAlgoSelected");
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

        /// <summary>
        /// This is the device name of the 1st algo.
        /// </summary>
        public string DeviceName
        {
            // Reads the first pair's algorithm live, and these read-only properties send no change
            // notification.
            get { return _algos[0].Algo.DeviceName; }
        }

        /// <summary>
        /// This is for conflict resolution only. It'll get the 1st algo's part nums.
        /// </summary>
        public string PartNumbers
        {
            get { return _algos[0].Algo.UserPartNumConcat; }
        }

        public int DeviceConflict
        {
            get { return _deviceConflict; }
            set
            {
                _deviceConflict = value;
                NotifyPropertyChanged("DeviceConflict");
            }
        }

        public int PartNumConflict
        {
            get { return _partNumConflict; }
            set
            {
                _partNumConflict = value;
                NotifyPropertyChanged("PartNumConflict");
            }
        }

        public int OCVConflict
        {
            get { return _ocvConflict; }
            set
            {
                _ocvConflict = value;
                NotifyPropertyChanged("OCVConflict");
            }
        }

        public int TotalIdenticalAlgo
        {
            get { return _totalIdenticalAlgo; }
        }

        public int TotalDifferentAlgo
        {
            get { return _totalDifferentAlgo; }
        }

        public List<AlgorithmProgramPair> Algorithms
        {
            get { return _algos; }
        }

        public int OcvOptionValue
        {
            get { return _ocvOptionValue; }
            set
            {
                _ocvOptionValue = value;
                // Writes the value through to the first pair of the conflict algorithm, and it
                // sends no change notification.
                _conflictAlgo.AlgoProgramPairs[0].Algo.OcvOptionFlag = value;
            }
        }

        #endregion

        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String info)
        {
            // With no subscribers the event is null, so it is only raised when at least one
            // handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Helper Method

        /// <summary>
        /// Compares the first algorithm with each later one using IsIdentical and never compares it
        /// with itself, so the two totals add up to Count - 1. For example, with five pairs where
        /// the second and fourth match the first, the result is identical 2 and different 2. A null
        /// list or a list of one leaves both totals at zero.
        /// </summary>
        private void GenerateComparisonCount()
        {
            if (_algos != null)
            {
                if (_algos.Count > 1)
                {
                    Algorithm first = _algos[0].Algo;

                    for(int i = 1; i < _algos.Count; i++)
                    {
                        if (first.IsIdentical(_algos[i].Algo))
                        {
                            _totalIdenticalAlgo++;
                        }
                        else
                        {
                            _totalDifferentAlgo++;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
