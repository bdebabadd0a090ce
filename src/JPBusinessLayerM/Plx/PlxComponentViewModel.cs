/*
 * Wraps one PlxComponent and passes most properties straight through to its stored Component, so
 * edits made here change that stored data directly. The setters for X, Y, Orientation and
 * ReferenceDesignator write the value and then raise PropertyChanged through _OnPropertyChanged;
 * the other setters write without notifying. BoardId, NumberId, Algo and ComponentBound are held
 * here rather than in the Component. Clone builds a new PlxComponent and Component, so the copy
 * can be edited apart from the source.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using EvtaRix.DataLayer;
using Component = EvtaRix.DataLayer.Component;
using JPBusinessLayerM.Core;

namespace JPBusinessLayerM.Plx
{
    /// <summary>
    /// A component as the screens show and edit it. Position changes, orientation and reference
    /// designator raise PropertyChanged. The display shapes are drawn and kept by the screens.
    /// </summary>
    public class PlxComponentViewModel : INotifyPropertyChanged
    {
        #region Private Members

        /// <summary>
        /// Every pass-through property reads and writes this object's Component, so two view models
        /// over the same PlxComponent see each other's edits.
        /// </summary>
        private readonly PlxComponent _plxComponent;

        // WPF shapes are kept as object so the class loads without PresentationCore.
        private object _displayGeometry;
        private object _displayOrientation;
        private object _displayRefdes;

        #endregion

        #region Constructor

        public PlxComponentViewModel(PlxComponent plxComponent)
        {
            // There is no null check here: a null plxComponent, or one whose Component is null,
            // makes the first pass-through property throw NullReferenceException.
            _plxComponent = plxComponent;
            // Starts empty so that Clone's AddRange and LoadComponentImage's Clear and AddRange
            // need no null check.
            ImagePaths = new List<string>();
        }

        #endregion

        /// <summary>
        /// Raised only by the X, Y, Orientation and ReferenceDesignator setters, even when the new
        /// value equals the old one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties

        public int NumberId { get; set; }

        /// <summary>
        /// 1-based number of the board the component is on.
        /// </summary>
        public int BoardId { get; set; }

        /// <summary>
        /// Index of the component's board in the panel's board list (BoardId - 1).
        /// </summary>
        public int BoardIndex
        {
            // For example, BoardId 1 gives index 0. A BoardId of 0 would give -1, which is not a
            // valid board index.
            get { return BoardId - 1; }
        }

        public int X
        {
            get { return _plxComponent.Component.X; }
            set
            {
                // The data is written before the event is raised, so handlers that read X back see
                // the new value.
                _plxComponent.Component.X = value;
                _OnPropertyChanged("X");
            }
        }

        public int Y
        {
            get { return _plxComponent.Component.Y; }
            set
            {
                _plxComponent.Component.Y = value;
                _OnPropertyChanged("Y");
            }
        }

        public int Orientation
        {
            get { return _plxComponent.Component.Orientation; }
            set
            {
                _plxComponent.Component.Orientation = value;
                _OnPropertyChanged("Orientation");
            }
        }

        public string ReferenceDesignator
        {
            get { return _plxComponent.Component.ReferenceDesignator; }
            set
            {
                _plxComponent.Component.ReferenceDesignator = value;
                _OnPropertyChanged("ReferenceDesignator");
            }
        }

        public string ReferenceDesignator2
        {
            get { return _plxComponent.Component.ReferenceDesignator2; }
            // Unlike ReferenceDesignator, this setter raises no PropertyChanged, so bound views
            // are not told of the change.
            set { _plxComponent.Component.ReferenceDesignator2 = value; }
        }

        public string DeviceType
        {
            get { return _plxComponent.Component.DeviceType; }
            set { _plxComponent.Component.DeviceType = value; }
        }

        public string PartNumber
        {
            get { return _plxComponent.Component.PartNumber; }
            // The parser's PartNumComponentMap is built only on load, so changing this does not
            // move the component to another part number list.
            set { _plxComponent.Component.PartNumber = value; }
        }

        public string Machine
        {
            get { return _plxComponent.Component.Machine; }
            set { _plxComponent.Component.Machine = value; }
        }

        public string Shape
        {
            get { return _plxComponent.Component.Shape; }
            set { _plxComponent.Component.Shape = value; }
        }

        public ExtendProperties ExtendProperties
        {
            get { return _plxComponent.Component.ExtendProperties; }
            // May be null: Clone then gives the copy an empty set, and SaveToEPlxFile writes an
            // empty set.
            set { _plxComponent.Component.ExtendProperties = value; }
        }

        /// <summary>
        /// The algorithm mapped onto the component, null when none.
        /// </summary>
        public JPBusinessLayerM.Algorithm.Algorithm Algo { get; set; }

        public CartesianRect ComponentBound { get; set; }

        public RectangleGeometry DisplayGeometry
        {
            get { return (RectangleGeometry)_displayGeometry; }
            set { _displayGeometry = value; }
        }

        public EllipseGeometry DisplayOrientation
        {
            get { return (EllipseGeometry)_displayOrientation; }
            set { _displayOrientation = value; }
        }

        public Geometry DisplayRefdes
        {
            get { return (Geometry)_displayRefdes; }
            set { _displayRefdes = value; }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Internal so that PlxFileParser can serialize the stored Component itself.
        /// </summary>
        internal Component Component
        {
            get { return _plxComponent.Component; }
        }

        /// <summary>
        /// Image files of the component found by PlxFileParser.LoadComponentImage.
        /// </summary>
        internal List<string> ImagePaths { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Whether the component carries the reference designator.
        /// </summary>
        public bool Contain(string referenceDesignator)
        {
            // Uses string equality, which is ordinal and case-sensitive. A null designator matches
            // only a null argument.
            return ReferenceDesignator == referenceDesignator;
        }

        /// <summary>
        /// A copy with its own component data, extended properties and bound; the algorithm is
        /// shared and the display shapes are left for the screen to draw.
        /// </summary>
        public PlxComponentViewModel Clone()
        {
            Component source = _plxComponent.Component;
            // The new Component gets only the fields listed here. Its ExtendProperties starts as a
            // new empty set and is filled below.
            Component component = new Component
            {
                DeviceType = source.DeviceType,
                Machine = source.Machine,
                Shape = source.Shape,
                PartNumber = source.PartNumber,
                ReferenceDesignator = source.ReferenceDesignator,
                ReferenceDesignator2 = source.ReferenceDesignator2,
                X = source.X,
                Y = source.Y,
                Orientation = source.Orientation,
                ExtendProperties = new ExtendProperties()
            };
            // When the source has no extended properties, the copy keeps the empty, non-null set.
            if (source.ExtendProperties != null)
            {
                foreach (ExtendProperty property in source.ExtendProperties.ExtendPropertiesList)
                {
                    // Each property is copied into a new object, so editing the copy's list or its
                    // entries leaves the source unchanged.
                    component.ExtendProperties.ExtendPropertiesList.Add(new ExtendProperty { Header = property.Header, Value = property.Value });
                }
            }

            // The display shapes are not set, so the copy starts with null geometry.
            PlxComponentViewModel clone = new PlxComponentViewModel(new PlxComponent { Component = component })
            {
                NumberId = NumberId,
                BoardId = BoardId,
                Algo = Algo,
                ComponentBound = ComponentBound == null ? null : ComponentBound.Clone()
            };
            // Copies the path strings into the copy's own list; later Clear calls on either list
            // do not affect the other.
            clone.ImagePaths.AddRange(ImagePaths);
            return clone;
        }

        #endregion

        #region Private Methods

        private void _OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe made between the null
            // check and the call cannot lead to calling null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
