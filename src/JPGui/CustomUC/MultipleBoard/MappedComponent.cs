/*
 * Pairs a raw fiducial or component view model with a number and gantry X/Y coordinates, and
 * exposes a display type name and reference designator. Both are derived from RawElementType,
 * which decides how RawElement is cast when read.
 */
using System;
using JPBusinessLayerM.Plx;
using System.ComponentModel;

namespace JPGui.CustomUC.MultipleBoard
{
    public class MappedComponent : INotifyPropertyChanged
    {
        /// <summary>
        /// Only stores the values. RawElement must match rawElementType, because RefDes casts it
        /// according to that type.
        /// </summary>
        public MappedComponent(int numberId, object rawElement, int xGantry, int yGantry, Type rawElementType)
        {
            NumberId = numberId;
            RawElement = rawElement;
            XGantry = xGantry;
            YGantry = yGantry;
            RawElementType = rawElementType;
        }
        public object RawElement { get; set; }
        public int NumberId { get; set; }
        public int XGantry { get; set; }
        public int YGantry { get; set; }

        public enum Type
        {
            Fiducial,
            Component,
        }
        public Type RawElementType { get; set; }

        public string TypeName
        {
            get
            {
                // Any value other than Fiducial reports "Component".
                if (RawElementType == Type.Fiducial)
                    return "Fiducial";

                else
                    return "Component";
            }
        }

        public string RefDes
        {
            get
            {
                // A fiducial gets a built label from its own NumberId, so 3 gives "Fiducial-3". A
                // RawElement of the other type throws InvalidCastException here.
                if (RawElementType == Type.Fiducial)
                {
                    var fid = (PlxFiducialViewModel)RawElement;
                    string fidId = "Fiducial-" + fid.NumberId.ToString();
                    return fidId;
                }
                else
                {
                    var comp = (PlxComponentViewModel)RawElement;
                    return comp.ReferenceDesignator;
                }
 
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // NotifyPropertyChanged will raise the PropertyChanged event,
        // passing the source property that is being updated.
        protected void NotifyPropertyChanged(String info)
        {
            // Skips raising when nothing has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
        
}
