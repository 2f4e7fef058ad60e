/*
 * Runs a Windows Forms message loop on its own background thread and ends it on request. Start
 * creates the thread, which calls startProc, then captures the loop's SynchronizationContext on
 * the first Idle event. Stop calls stopProc and, if the context was captured, uses it to exit the
 * loop on its own thread.
 */
using System;
using System.Threading;

namespace MessageThread
{
    public class MessageLoopThread
    {
        private readonly string threadName;
        private readonly MessageLoopThreadDelegate startProc;
        private readonly MessageLoopThreadDelegate stopProc;

        private volatile Thread _guiMessageLoopThread;
        private SynchronizationContext _synchronizationContext;

        public MessageLoopThread(
            string threadName,
            MessageLoopThreadDelegate startProc,
            MessageLoopThreadDelegate stopProc)
        {
            this.threadName = threadName;
            this.startProc = startProc;
            this.stopProc = stopProc;
        }

        public void Start()
        {
            CreateMessageLoopThread();
        }

        private void CreateMessageLoopThread()
        {
            _guiMessageLoopThread = new Thread(
                () =>
                {
                    startProc();

                    // Idle fires only once Application.Run is pumping, so Initialize reads the
                    // context the running loop installed rather than none.
                    System.Windows.Forms.Application.Idle += Initialize;
                    System.Windows.Forms.Application.Run();
                })
                {
                    // As a background thread it does not keep the process alive on exit.
                    Name = threadName,
                    IsBackground = true
                };
            _guiMessageLoopThread.SetApartmentState(ApartmentState.MTA);
            _guiMessageLoopThread.Start();
        }

        protected virtual void Initialize(object sender, EventArgs e)
        {
            _synchronizationContext = SynchronizationContext.Current;
            // Unsubscribes so the capture happens once; Idle otherwise fires each time the message
            // queue empties.
            System.Windows.Forms.Application.Idle -= Initialize;
        }

        public void Stop()
        {
            stopProc();

            // If Stop runs before the first Idle event, the context is still null, so the loop is
            // not told to exit, though stopProc has already run.
            if (_synchronizationContext != null)
            {
                // Send blocks until ExitThread has run on the loop thread, which makes
                // Application.Run return so the thread can end.
                _synchronizationContext.Send(_ => System.Windows.Forms.Application.ExitThread(), null);
                _synchronizationContext = null;
                _guiMessageLoopThread = null;
            }
        }
    }
}
