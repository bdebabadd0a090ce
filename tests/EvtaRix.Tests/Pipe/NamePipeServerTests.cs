/*
 * Starts one named-pipe server for the whole test class, with a handler for each bridge request
 * that records the call and releases a semaphore. Each test then sends request text as a pipe
 * client and compares the recorded calls with what it expects. The static list and semaphore are
 * shared by every test, so _Send clears the list first and waits for a handler before reading it.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using JPInterProcessCOM.NamedPipeLib;
using JPInterProcessCOM.ProtocolLib;
using Xunit;

namespace EvtaRix.Tests.Pipe
{
    /// <summary>
    /// One server for the class (the pipe name is fixed); each handler records the request it got.
    /// </summary>
    public class NamePipeServerTests
    {
        /// <summary>
        /// Every access takes a lock, because handlers add to this list while _Send clears and
        /// reads it.
        /// </summary>
        private static readonly List<string> _calls = new List<string>();
        private static readonly SemaphoreSlim _called = new SemaphoreSlim(0);

        static NamePipeServerTests()
        {
            ProtocolManager manager = new ProtocolManager();
            manager.BridgeCommon.Subscribe(new BridgeCommon.EventHandller_OpenCad(file => _Record("OpenCad " + file)));
            manager.BridgeCommon.Subscribe(new BridgeCommon.EventHandler_OpenConverter(() => _Record("OpenConverter")));
            manager.BridgeCommon.Subscribe(new BridgeCommon.EventHandler_OpenLibrary(() => _Record("OpenLibrary")));
            manager.BridgeCommon.Subscribe(new BridgeCommon.EventHandler_OpenMultiBoard(() => _Record("OpenMultiBoard")));
            manager.BridgeCommon.Subscribe(new BridgeCommon.EventHandler_OpenEvtaRix(() => _Record("OpenEvtaRix")));
            new NamePipeServer(manager).StartListening();
        }

        [Fact]
        public void EachRequestCallsItsHandler()
        {
            // The text after the bar, spaces and backslashes included, reaches the OpenCad handler
            // as its file argument.
            Assert.Equal(new[] { "OpenCad C:\\cad\\board 1.plx" }, _Send("OpenCad|C:\\cad\\board 1.plx"));
            Assert.Equal(new[] { "OpenConverter" }, _Send("OpenConverter"));
            Assert.Equal(new[] { "OpenLibrary" }, _Send("OpenLibrary"));
            Assert.Equal(new[] { "OpenMultiBoard" }, _Send("OpenMultiBoard"));
            Assert.Equal(new[] { "OpenEvtaRix" }, _Send("OpenEvtaRix"));
        }

        [Fact]
        public void UnknownRequestCallsNone()
        {
            // Requests are handled in order: once OpenEvtaRix has run, the unknown one is done.
            Assert.Equal(new[] { "OpenEvtaRix" }, _Send("OpenPrinter|x\nOpenEvtaRix"));
        }

        private static void _Record(string call)
        {
            lock (_calls)
            {
                _calls.Add(call);
            }
            _called.Release();
        }

        /// <summary>
        /// Sends the lines as one client and returns the calls made until the last line's one.
        /// </summary>
        private static string[] _Send(string lines)
        {
            lock (_calls)
            {
                _calls.Clear();
            }
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", "EvtaRixPipe", PipeDirection.Out))
            {
                // Waits up to 10 seconds for the server. Disposing the writer flushes the line and
                // closes the pipe before the wait below.
                client.Connect(10000);
                using (StreamWriter writer = new StreamWriter(client, new UTF8Encoding(false)))
                {
                    writer.WriteLine(lines);
                }
            }
            // Only the first handler call is waited for. The 100 ms sleep gives any further calls
            // from the same request time to be recorded, so a list with extra entries fails the
            // comparison.
            Assert.True(_called.Wait(10000), "no handler ran");
            Thread.Sleep(100);
            lock (_calls)
            {
                return _calls.ToArray();
            }
        }
    }
}
