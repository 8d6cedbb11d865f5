using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;

using NLog;

using ZENVAREL.SerialEngine.Properties;

// ReSharper disable LocalizableElement

namespace ZENVAREL.SerialEngine
{
    // Help with refining serial port hand-off:
    // http://social.msdn.microsoft.com/Forums/vstudio/en-US/59abf66a-d25f-493e-9bbc-a8adf7b5d53e/how-to-ensure-windows-puts-a-process-to-sleep-when-it-calls-waitfor

    // Need asynchronous pipe utilized by multiple processes:
    // http://social.msdn.microsoft.com/Forums/en/csharpgeneral/thread/b4fd8c88-e895-4f6f-b703-628cc140c42c

    /// <summary>
    /// Provides coordination between applications sharing serial ports
    /// </summary>
    public class ExternalConnectionArbiter : Component, IExternalConnectionArbiter
    {
        /// <summary>
        /// Name of the component as it is registered with its container.
        /// </summary>
        public const string ComponentName = "ExternalConnectionArbiter";

        ///<summary>
        /// Creates an instance of a platform specific external connection arbiter for the running platform.
        ///</summary>
        ///<param name="SourceManager">The SerialSourceManager to piggy-back off of.</param>
        ///<returns>The created connection arbiter, or null on unsupported platforms.</returns>
        public static ExternalConnectionArbiter Create(
            SerialSourceManager SourceManager)
        {
            // Only the Windows platform family gets an arbiter, because the hand-off depends on a
            // named pipe that other programs on the same machine connect to.
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Win32S:
                case PlatformID.Win32Windows:
                case PlatformID.Win32NT:
                case PlatformID.WinCE:
                    return new ExternalConnectionArbiter(SourceManager);
            }

            // Callers must treat null as meaning no coordination is available, not as an error.
            return null;
        }

        private readonly ManualResetEvent m_Abort = new ManualResetEvent(false);
        private readonly SerialSourceManager m_Manager;
        private readonly NamedPipeServerStream m_PipeServer;
        private readonly Thread m_PipeHandler;

        internal ExternalConnectionArbiter(SerialSourceManager Manager)
        {
            // The manager is required, since every disconnect and reconnect request is routed
            // through it.
            m_Manager = Manager ?? throw new ArgumentNullException(nameof(Manager));

            try
            {
                // The pipe allows a single instance and uses message mode, so one client is served
                // at a time and each request arrives as one message. Asynchronous mode is needed
                // for BeginWaitForConnection in the server loop. A second process that creates
                // this pipe name fails here, and that failure is reported as
                // ExternalConnectionArbiterException.
                m_PipeServer = new NamedPipeServerStream("MLPComPortManager", PipeDirection.InOut, 1,
                    PipeTransmissionMode.Message, PipeOptions.Asynchronous);
                // The thread is a background thread, so it never keeps the process alive on exit.
                m_PipeHandler = new Thread(PipeServer) { IsBackground = true };
                m_PipeHandler.Start(this);
            }
            catch (UnauthorizedAccessException)
            {
                throw new ExternalConnectionArbiterException(Resources.ECA_CantStart);
            }
            catch (IOException)
            {
                throw new ExternalConnectionArbiterException(Resources.ECA_CantStart);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The abort event must be set before Join, otherwise the server thread stays blocked
            // in WaitAny and Join never returns.
            m_Abort.Set();

            m_PipeHandler?.Join();

            base.Dispose(disposing);
        }

        private static void PipeServer(object oData)
        {
            // The arbiter is passed in as the thread argument because this method is static.
            var eca = (ExternalConnectionArbiter)oData;

            var Connect = new AutoResetEvent(false);
            var waits = new WaitHandle[] { Connect, eca.m_Abort };
            // This map lives only for the life of the thread. It maps each device path to the port
            // ids released for it, so a later 'r' message knows which ports to reopen.
            var PortsToRestore = new Dictionary<string, List<int>>();
            var PipeServer = eca.m_PipeServer;

            // Each pass serves exactly one client connection. The loop ends when abort is
            // signalled or the pipe is disposed.
            while (!eca.m_Abort.WaitOne(0))
            {
                // The callback runs on a pool thread. A wait cancelled by closing the pipe throws
                // ObjectDisposedException, which is expected at shutdown and is not logged.
                PipeServer.BeginWaitForConnection(ar =>
                {
                    try
                    {
                        PipeServer.EndWaitForConnection(ar);
                        Connect.Set();
                    }
                    catch (Exception x)
                    {
                        if (!(x is ObjectDisposedException))
                            LogManager.GetCurrentClassLogger().Error(x, "PipeServer");
                    }
                }, null);
                try
                {
                    // Index 0 is the connect event and index 1 is abort, the order they were
                    // placed in the waits array.
                    var w = WaitHandle.WaitAny(waits);
                    if (w == 0)
                        ProcessConnection(eca.m_Manager, PortsToRestore, PipeServer);
                }
                catch (ObjectDisposedException)
                {
                    // A disposed pipe cannot be reused, so the loop stops.
                    break;
                }

                catch (IOException)
                {
                    // The client went away mid-exchange; disconnect so the next pass can wait for
                    // another client, and allow another iteration.
                    PipeServer.Disconnect();
                }
            }

            // Closing the pipe also frees its name, so another instance can create the server
            // afterwards.
            PipeServer.Close();
        }

        /// <summary>
        /// Handles one request-response exchange. The client is always answered and disconnected,
        /// even when the message is empty or not recognised.
        /// </summary>
        private static void ProcessConnection(SerialSourceManager SourceManager, Dictionary<string, List<int>> PortsToRestore, NamedPipeServerStream PipeServer)
        {
            // The message is read in 40-byte pieces until it is complete, so a device path of any
            // length arrives whole.
            var bInput = new byte[40];
            var msInput = new MemoryStream();
            do
                msInput.Write(bInput, 0, PipeServer.Read(bInput, 0, 40));
            while (!PipeServer.IsMessageComplete);
            var strData = Encoding.Unicode.GetString(msInput.ToArray());

            // Change notifications are prefixed with '-' for the first (disconnect) message and
            // 'r' for the second (reconnect) message. The remainder of the string is the device
            // path of the filesystem object (interface) requesting exclusive access.
            if (strData.Length > 1)
            {
                // A message made only of the prefix character is ignored, but it is still
                // acknowledged.
                var strComplete = strData.Substring(1);
                if (strData[0] == '-')
                {
                    // Process the disconnect request to get updated list
                    var Ports = SourceManager.DemandConnection(strComplete);
                    // An entry is recorded only when ports were actually released. A repeated '-'
                    // for the same path replaces the earlier list instead of merging with it.
                    if (Ports.Count>0)
                    {
                        if (PortsToRestore.ContainsKey(strComplete))
                            PortsToRestore[strComplete] = Ports;
                        else
                            PortsToRestore.Add(strComplete, Ports);
                    }
                }
                // This is a separate if, not an else. The prefix character can only match one
                // branch anyway.
                if (strData[0] == 'r')
                {
                    try
                    {
                        // Reconnect
                        if (PortsToRestore.ContainsKey(strComplete))
                        {
                            // Ports that no longer exist in the manager are skipped without
                            // reporting anything.
                            foreach (var nPortId in PortsToRestore[strComplete])
                            {
                                SerialSource Source;
                                if (SourceManager.TryGetSource(nPortId, out Source))
                                {
                                    try
                                    {
                                        // The reconnect blocks this thread, so ports are reopened
                                        // one after another before the client gets its
                                        // acknowledgement. GetResult rethrows the failure itself,
                                        // not wrapped in an AggregateException.
                                        Source.ConnectAsync().GetAwaiter().GetResult();
                                    }
                                    catch (UnauthorizedAccessException)
                                    {
                                        // Port was taken away.
                                    }
                                }
                                
                            }
                            // The entry is removed only when no exception escaped the loop. After
                            // a failure it remains, so a later 'r' for the same path retries it.
                            PortsToRestore.Remove(strComplete);
                        }
                    }
                    catch (Exception x)
                    {
                        LogManager.GetCurrentClassLogger().Error(x, "Failed to reconnect");
                   }
                }
            }

            // Send response
            // (This serves two potential purposes. It acts as an ack for the request and can
            // (eventually) be used to block the client's restart attempts until the serial port(s)
            // are actually available again.)
            var strOutput = "k";
            // Message content is the device path for the interface object which we use to
            // find the list of ports which open it with exclusive access. In the meantime,
            // nothing depends on the response so it's safe (and "easy") to send back garbage.
            var bOutput = Encoding.Unicode.GetBytes(strOutput);
            // The reply is a single UTF-16 'k', which is 2 bytes.
            PipeServer.Write(bOutput, 0, bOutput.Length);
            // Waiting for the pipe to drain before Disconnect makes sure the client has read the
            // reply; disconnecting first would discard it.
            PipeServer.WaitForPipeDrain();
            // After Disconnect the same server stream can accept the next client on the following
            // loop pass.
            PipeServer.Disconnect();
        }
    }
}
