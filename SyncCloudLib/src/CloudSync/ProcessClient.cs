/*
 * Keeps a WebSocket to the progress URL open, sends progress requests for task ids, and passes
 * every incoming message text to the callback given at construction. Start connects and then
 * launches a background loop. SendRequest records the id in a set and queues a serialized id
 * message, which the loop sends while the socket is open, woken by a manual-reset event. After a
 * socket error the connection is rebuilt up to three times and every recorded id is queued again.
 * CancelProgressTask stops the loop and closes the socket.
 */
using GoogleTracing;
using SyncCloudLib.CloudSync.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using WebSocketSharp;
using WebSocket = SyncCloudLib.CloudSync.Classes.WebSocket;

namespace SyncCloudLib.CloudSync
{
    public class ProcessClient
    {
        /// <summary>
        /// Counts socket errors since the last connect that did not throw; BuildConnection resets
        /// it to 0.
        /// </summary>
        int reconnectCount = 0;
        string _clientAccessProgressUrl;
        WebSocket _cln;
        Action<string> _progressAction;
        /// <summary>
        /// Stop flag for the send loop; set by CancelProgressTask and cleared by BuildConnection
        /// and when the loop exits.
        /// </summary>
        bool isClosed = false;
        CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Serialized request messages waiting for the loop thread to send them.
        /// </summary>
        ConcurrentQueue<string> _runningIdQueue = new ConcurrentQueue<string>();
        /// <summary>
        /// Set on every enqueue; the loop resets it only after finding the queue empty.
        /// </summary>
        EventWaitHandle _eventWait = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Every task id passed to SendRequest, guarded by hashObject and resent after a reconnect;
        /// ids are never removed in this class.
        /// </summary>
        HashSet<string> hashSet = new HashSet<string>();
        object hashObject = new object();
        public ProcessClient(string clientAccessProgressUrl, Action<string> progressAction)
        {
            _progressAction = progressAction;
            _clientAccessProgressUrl = clientAccessProgressUrl;
        }

        /// <summary>
        /// Returns false without doing anything when a socket already exists, so true means a new
        /// connection was just made.
        /// </summary>
        private bool BuildConnection()
        {
            bool retVal = false;
            if (_cln == null)
            {
                isClosed = false;
                try
                {
                    _cln = new WebSocket(_clientAccessProgressUrl);
                    _cln.AddHeaders.Add("Client", "Cloud Drive Task/1.1.1");
                    _cln.OnMessage += (sender, e) => _progressAction?.Invoke(e.Data);
                    _cln.OnError += _cln_OnError;
                    _cln.Connect();
                    retVal = true;
                    reconnectCount = 0;
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Bulid cloud task connection exception:" + ex.Message);
                    TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.ProcessClient.BuildConnection(); Exception:" + ex.Message);
                    retVal = false;
                    // Drops the partly built socket so the next call can try again from scratch.
                    CloseConnect();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Drops the socket, counts the error, and while the count is 3 or less reconnects and
        /// resends all recorded ids. For example, with the count at 3, a fourth error raises it to
        /// 4 and stops the retries.
        /// </summary>
        private void _cln_OnError(object sender, ErrorEventArgs e)
        {
            CloseConnect();
            reconnectCount++;
            if (reconnectCount > 3)
            {
                LogMessager.WriteInfo("Sync WebSocket error:" + e.Message);
                if (_cln != null)
                {
                    _cln.OnError -= _cln_OnError;
                }
                return;
            }
            else
            {
                if (BuildConnection())
                {
                    SendCacheTaskRequestProgress();
                }
            }
        }

        /// <summary>
        /// The lock is held while messages are enqueued, so a concurrent SendRequest waits until
        /// the resend is queued; the actual sending happens on the loop thread.
        /// </summary>
        public void SendCacheTaskRequestProgress()
        {
            lock (hashObject)
            {
                try
                {
                    if (hashSet != null && hashSet.Count > 0)
                    {
                        foreach (var item in hashSet)
                        {
                            SendTaskRequest(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Retry connection send task exception:" + ex.Message);
                }
            }
        }

        private void CloseConnect()
        {
            if (_cln != null)
            {
                try
                {
                    // Only an open or opening socket is closed.
                    if (_cln.ReadyState == WebSocketState.Open || _cln.ReadyState == WebSocketState.Connecting)
                    {
                        _cln.Close();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Close websocket exception:" + ex.Message);
                    TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.ProcessClient.CloseConnect(); Exception:" + ex.Message);
                }
                finally
                {
                    // Set to null even if Close threw, so BuildConnection will create a new
                    // socket.
                    _cln = null;
                }
            }
        }

        public bool Start()
        {
            // The loop is started only after a new connection; a second Start while connected
            // returns false because BuildConnection sees the existing socket.
            if (BuildConnection())
            {
                RequestTaskProgress();
                return true;
            }
            else
            {
                return false;
            }
        }


        public void SendRequest(string taskId)
        {
            // Empty ids are ignored; a repeated id is queued again but stored in the set only
            // once.
            if (string.IsNullOrEmpty(taskId))
            {
                return;
            }
            lock (hashObject)
            {
                hashSet.Add(taskId);
            }
            SendTaskRequest(taskId);
        }

        private void SendTaskRequest(string taskId)
        {
            string csontent = SerializerHelper.SerializerObject(new ResquesProgress() { id = taskId });
            // Does not block: the message is queued and the loop thread is woken to send it.
            _runningIdQueue.Enqueue(csontent);
            _eventWait.Set();
        }


        private void RequestTaskProgress()
        {
            Task.Factory.StartNew(() =>
            {
                while (!isClosed)
                {
                    // Takes a local snapshot, because CloseConnect on another thread may set _cln
                    // to null.
                    var cln = _cln;
                    if (cln != null)
                    {
                        // While the socket is not open, the loop keeps checking without waiting on
                        // the event.
                        if (cln.ReadyState == WebSocketState.Open)
                        {
                            // Blocks until a message is queued or CancelProgressTask signals the
                            // event.
                            _eventWait.WaitOne();
                            string content;
                            if (_runningIdQueue.TryDequeue(out content))
                            {
                                // Re-read after the wait because the socket may have been closed
                                // or replaced meanwhile; a dequeued message is dropped if the
                                // socket is not open.
                                cln = _cln;
                                if (cln != null && cln.ReadyState == WebSocketState.Open)
                                {
                                    cln.Send(content);
                                }
                            }
                            else
                            {
                                // Queue is empty, so reset the event and block on the next pass;
                                // while messages remain the event stays set and one message is
                                // sent per pass.
                                _eventWait.Reset();
                            }
                        }
                    }
                }
                // Clears the stop flag as the loop exits.
                isClosed = false;
            });
        }

        public void CancelProgressTask()
        {
            // Sets the flag first, then closes the socket, then signals the event so a loop
            // blocked in WaitOne wakes, sees the flag and exits.
            isClosed = true;
            cts.Cancel();
            CloseConnect();
            _eventWait.Set();
        }
    }
}
