using System.ComponentModel;
using System.Windows.Media;
using EvtaRix.DataLayer;

namespace JPBusinessLayerM.Plx
{
    /// <summary>
    /// A global or local fiducial as the screens show and edit it. X, Y and BoardId raise
    /// PropertyChanged. The display shape is drawn and kept by the screens.
    /// </summary>
    public class PlxFiducialViewModel : INotifyPropertyChanged
    {
        #region Private Members

        private readonly PlxFiducial _plxFiducial;

        // The WPF shape is kept as object so the class loads without PresentationCore.
        private object _displayFiducial;

        #endregion

        public PlxFiducialViewModel(PlxFiducial plxFiducial)
        {
            _plxFiducial = plxFiducial;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties

        public int NumberId { get; set; }

        /// <summary>
        /// 1-based number of the fiducial's board; 0 for a global fiducial.
        /// </summary>
        public int BoardId
        {
            get { return _plxFiducial.BoardId ?? 0; }
            set
            {
                _plxFiducial.BoardId = value;
                _OnPropertyChanged("BoardId");
            }
        }

        /// <summary>
        /// Index of the fiducial's board in the panel's board list (BoardId - 1).
        /// </summary>
        public int BoardIndex
        {
            get { return BoardId - 1; }
        }

        public int X
        {
            get { return _plxFiducial.Fiducial.X; }
            set
            {
                _plxFiducial.Fiducial.X = value;
                _OnPropertyChanged("X");
            }
        }

        public int Y
        {
            get { return _plxFiducial.Fiducial.Y; }
            set
            {
                _plxFiducial.Fiducial.Y = value;
                _OnPropertyChanged("Y");
            }
        }

        public Geometry DisplayFiducial
        {
            get { return (Geometry)_displayFiducial; }
            set { _displayFiducial = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A copy with its own fiducial data; the display shape is left for the screen to draw.
        /// </summary>
        public PlxFiducialViewModel Clone()
        {
            Fiducial fiducial = new Fiducial { X = X, Y = Y };
            return new PlxFiducialViewModel(new PlxFiducial { BoardId = _plxFiducial.BoardId, Fiducial = fiducial }) { NumberId = NumberId };
        }

        #endregion

        #region Private Methods

        private void _OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
