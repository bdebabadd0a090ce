using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using JPInterProcessCOM.ProtocolLib;

namespace JPInterProcessCOM.NamedPipeLib
{
    /// <summary>
    /// Listens on the named pipe "EvtaRixPipe" on a background thread, one client after another.
    /// A client writes one request per UTF-8 line (see ProtocolManager) and closes the pipe; each
    /// line is handed to the protocol manager on the listener thread.
    /// </summary>
    public class NamePipeServer
    {
        #region Private Members

        private const string PipeName = "EvtaRixPipe";

        private readonly ProtocolManager _protocolManager;

        #endregion

        #region Constructor

        public NamePipeServer(ProtocolManager protocolManager)
        {
            _protocolManager = protocolManager;
        }

        #endregion

        #region Public Methods

        public void StartListening()
        {
            Thread listenThread = new Thread(_Listen);
            listenThread.IsBackground = true;
            listenThread.Start();
        }

        #endregion

        #region Private Methods

        private void _Listen()
        {
            while (true)
            {
                using (NamedPipeServerStream pipe = new NamedPipeServerStream(PipeName, PipeDirection.In))
                {
                    pipe.WaitForConnection();

                    try
                    {
                        using (StreamReader reader = new StreamReader(pipe, Encoding.UTF8))
                        {
                            string request;
                            while ((request = reader.ReadLine()) != null)
                            {
                                _protocolManager.HandleRequest(request);
                            }
                        }
                    }
                    catch (IOException)
                    {
                        // The client broke the connection; wait for the next one.
                    }
                }
            }
        }

        #endregion
    }
}
