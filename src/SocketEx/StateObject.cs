/*
 * Carries the data for one asynchronous socket operation and presents it as an IAsyncResult. The
 * wait handle is an unsignaled AutoResetEvent created on first access. CompletedSynchronously is
 * always false. AsyncState and IsCompleted can only be set from inside the assembly.
 */
using System;
using System.Threading;
using System.Net.Sockets;


namespace SocketEx
{
    sealed class StateObject : IAsyncResult
    {
        #region Properties

        public int Size { get; set; }
        public AsyncCallback Callback { get; set; }
        public SocketAsyncEventArgs SocketAsyncEventArgs { get; set; }

        #endregion
        #region IAsyncResult

        public object AsyncState { get; internal set; }
        private AutoResetEvent autoResetEvent;
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (autoResetEvent == null)
                {
                    autoResetEvent = new AutoResetEvent(false);
                }

                return autoResetEvent;
            }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted { get; internal set; }

        #endregion
    }
}
