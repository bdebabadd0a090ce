namespace JPInterProcessCOM.ProtocolLib
{
    /// <summary>
    /// The requests another program may send to EvtaRix, each handed to the handlers subscribed
    /// for it. A request that nobody subscribed to is dropped.
    /// </summary>
    public class BridgeCommon
    {
        #region Delegates

        public delegate void EventHandller_OpenCad(string filePath);

        public delegate void EventHandler_OpenConverter();

        public delegate void EventHandler_OpenLibrary();

        public delegate void EventHandler_OpenMultiBoard();

        public delegate void EventHandler_OpenEvtaRix();

        #endregion

        #region Private Members

        private EventHandller_OpenCad _openCad;
        private EventHandler_OpenConverter _openConverter;
        private EventHandler_OpenLibrary _openLibrary;
        private EventHandler_OpenMultiBoard _openMultiBoard;
        private EventHandler_OpenEvtaRix _openEvtaRix;

        #endregion

        #region Public Methods

        public void Subscribe(EventHandller_OpenCad handler)
        {
            _openCad += handler;
        }

        public void Subscribe(EventHandler_OpenConverter handler)
        {
            _openConverter += handler;
        }

        public void Subscribe(EventHandler_OpenLibrary handler)
        {
            _openLibrary += handler;
        }

        public void Subscribe(EventHandler_OpenMultiBoard handler)
        {
            _openMultiBoard += handler;
        }

        public void Subscribe(EventHandler_OpenEvtaRix handler)
        {
            _openEvtaRix += handler;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Calls the handlers of the named request; an unknown name calls none.
        /// </summary>
        internal void Call(string request, string argument)
        {
            switch (request)
            {
                case "OpenCad":
                    _openCad?.Invoke(argument);
                    break;
                case "OpenConverter":
                    _openConverter?.Invoke();
                    break;
                case "OpenLibrary":
                    _openLibrary?.Invoke();
                    break;
                case "OpenMultiBoard":
                    _openMultiBoard?.Invoke();
                    break;
                case "OpenEvtaRix":
                    _openEvtaRix?.Invoke();
                    break;
            }
        }

        #endregion
    }
}
