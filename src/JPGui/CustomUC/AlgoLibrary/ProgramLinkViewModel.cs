/*
 * Pairs a program view model with its link setting for data binding, raising PropertyChanged with
 * the property's name whenever either reference is replaced through its setter; the constructor
 * assigns the fields directly, so it raises no notification.
 */
using System;
using System.ComponentModel;
using JPGui.CommonUC;
using JPBusinessLayerM.Library;

namespace JPGui.CustomUC.AlgoLibrary
{
    public class ProgramLinkViewModel:INotifyPropertyChanged
    {
        private ProgramViewModel _program;
        private ProgramLinkSetting _linkSetting;

        /// <summary>
        /// Raises the event only when a handler is attached; with no subscribers the call does
        /// nothing.
        /// </summary>
        protected void NotifyPropertyChanged(String info)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        /// <summary>
        /// 属性通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public ProgramLinkViewModel(ProgramViewModel program, ProgramLinkSetting linkSetting)
        {
            _program = program;
            _linkSetting = linkSetting;
        }

        public ProgramViewModel Program
        {
            get { return _program; }
            set
            {
                // Assigning the same instance again still raises the event, since no equality
                // check is made.
                _program = value;
                NotifyPropertyChanged("Program");
            }
        }

        public ProgramLinkSetting LinkSetting
        {
            get { return _linkSetting; }
            set
            {
                _linkSetting = value;
                NotifyPropertyChanged("LinkSetting");
            }
        }
  }
}
