namespace JPInterProcessCOM.ProtocolLib
{
    /// <summary>
    /// Decodes the requests that arrive from other programs. A request is one line of text: the
    /// request's name, then for OpenCad a '|' and the file path, e.g. "OpenCad|C:\cad\board.plx".
    /// </summary>
    public class ProtocolManager
    {
        #region Constructor

        public ProtocolManager()
        {
            BridgeCommon = new BridgeCommon();
        }

        #endregion

        #region Public Properties

        public BridgeCommon BridgeCommon { get; private set; }

        #endregion

        #region Internal Methods

        internal void HandleRequest(string request)
        {
            int separator = request.IndexOf('|');

            if (separator < 0)
            {
                BridgeCommon.Call(request.Trim(), null);
            }
            else
            {
                BridgeCommon.Call(request.Substring(0, separator).Trim(), request.Substring(separator + 1));
            }
        }

        #endregion
    }
}
