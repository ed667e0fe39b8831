/*
 * Listens on a local named pipe for one-line tokens and starts a download in the Outlook transfer
 * manager for each one. The constructor keeps the host and explorer, then starts a thread that
 * creates the pipe and loops in ServerWaitLoop. Each pass accepts one client, reads one line and
 * disconnects. It then runs the UI steps on the host's Dispatcher in order: show the transfer
 * manager, activate the explorer, allow time for loading, and start the download.
 */
using System;
using System.IO;
using System.IO.Pipes;
using NLog;
using System.Threading;
using System.Windows.Threading;
using com.milato.cs4outlook.controllers;
using System.ComponentModel.Design;
using com.milato.cs4outlook.views.transfermanager;
using Explorer = Microsoft.Office.Interop.Outlook.Explorer;

namespace com.milato.cs4outlook.ipc
{
    public class CryptshareForOutlookNamedPipeServer
    {
        private NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();
        private readonly System.Threading.Thread _thread = null;
        private WPFSubpaneHostExplorer _wpfSubpaneHost = null;
        private Microsoft.Office.Interop.Outlook.Explorer _outlookExplorer = null;

        public CryptshareForOutlookNamedPipeServer(WPFSubpaneHostExplorer wpfSubpaneHost, Explorer outlookExplorer)
        {
            try
            {
                _log.Trace("Started pipe server ...");

                _wpfSubpaneHost = wpfSubpaneHost;
                _outlookExplorer = outlookExplorer;

                // An exception while creating the pipe is caught on the worker thread and ends
                // that thread; the outer catch only sees failures up to Start.
                _thread = new System.Threading.Thread(delegate()
                {
                    try
                    {
                        ServerWaitLoop(new NamedPipeServerStream("CryptshareForOutlookProtocolPipe"), _wpfSubpaneHost);
                    }
                    catch (Exception e)
                    {
                        _log.Warn(e);
                    }
                });

                _thread.Start();
            }
            catch (Exception e)
            {
                _log.Warn(e);
            }
        }

        internal void ServerWaitLoop(NamedPipeServerStream server, WPFSubpaneHostExplorer wpfSubpaneHost)
        {
            while (true)
            {
                try
                {
                    _log.Trace("Start to wait for the pipe server connection...");
                    // Blocks until a client connects; the same stream object is reused for every
                    // client after Disconnect.
                    server.WaitForConnection();
                    _log.Trace("Pipe server connected to client!");
                    StreamReader reader = new StreamReader(server);
                    // ReadLine yields null if the client closes without sending a line; that value
                    // is passed to StartDownloadByEntryId unchanged.
                    string read = reader.ReadLine();
                    _log.Trace("Pipe server received token: {0}", read);
                    // The client is released before the UI work, so the next WaitForConnection
                    // runs only after all the Invoke calls below have returned.
                    server.Disconnect();

                    // If the transfer manager is currently not active, open it, now.
                    if (_wpfSubpaneHost != null)
                    {
                        var isLoaded = true;
                        _wpfSubpaneHost.Dispatcher.Invoke(() =>
                        {
                            ControllerTransferManagerStatic.ShowTransManager(0, true);
                        });

                        if (_outlookExplorer != null)
                        {
                            // How do I switch away from another application to a certain explorer in Outlook?
                            _wpfSubpaneHost.Dispatcher.Invoke(() =>
                            {
                                _outlookExplorer.Activate();

                                AddinModule.CurrentInstance.adxOlFormsCollection_mailExplorer.GetForm(_outlookExplorer).RegionState =
                                    AddinExpress.OL.ADXRegionState.Normal;
                            });
                        }

                        // Wait until the control has been loaded
                        _wpfSubpaneHost.Dispatcher.Invoke(() =>
                        {
                            // Read through Invoke because WPF elements may only be touched on
                            // their Dispatcher thread; Invoke blocks until the read is done.
                            isLoaded = _wpfSubpaneHost.IsLoaded;
                        });

                        // One fixed two-second pause, not a repeated check; the download starts
                        // afterwards either way.
                        if (!isLoaded) System.Threading.Thread.Sleep(2000);

                        _wpfSubpaneHost.Dispatcher.Invoke(() =>
                        {
                            // Initiate the download, now.
                            ControllerTransferManagerStatic.StartDownloadByEntryId(read, _wpfSubpaneHost, null);
                        });
                    }
                    else
                    {
                        _log.Warn("Named pipe server UI invoke element is null!");
                    }
                }
                catch (Exception e)
                {
                    // A failure anywhere in one request is logged, and the loop carries on with
                    // the same stream for the next client.
                    _log.Warn(e);
                    try
                    {
                        // Frees the pipe for the next client if it is still held by this one.
                        server.Disconnect();
                    }
                    catch (Exception)
                    {
                        // The pipe was not connected.
                    }
                }
            }
        }
    }
}
