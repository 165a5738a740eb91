/*
 * Tracks one login session with a device and keeps it alive. SetLoginResult turns a login result
 * code into State and a text, raises LoginEvent, and on success starts a thread-pool heartbeat
 * loop. That loop raises HeartBeatEvent about once a second. Callers report each acknowledgement
 * through Heartbeat_ACK, and more than 10 seconds without one makes the loop report a timeout and
 * end the session. End and Dispose both cancel the loop under ctsLock; End also clears Id and
 * State.
 */
namespace RalreNor
{
    // Event arguments class
    public class MELDAREL_Discover_EventArgs : EventArgs
    {
        public MELDAREL_Discover_EventArgs(byte result)
        {
            Result = result;
        }

        public byte Result { get; set; }
    }

    // Login session class
    public class MELDAREL_Discover_Protocol_Session : IDisposable
    {
        public static class MELDAREL_Discover_Protocol_Session_State
        {
            public const byte MELDAREL_SESSION_LOGGED_IN = 1;
        }

        // Cancellation support; ctsLock guards cts against the heartbeat thread and the owner
        private CancellationTokenSource cts;
        private readonly object ctsLock = new object();

        // Properties
        public ushort Id { get; set; }
        public MELDAREL_Device_t Device { get; set; }
        public byte State { get; set; }
        public byte Result { get; set; }
        public string LoginResult
        {
            get
            { return loginResult; }
        }

        private string loginResult;

        // Events
        public event EventHandler<MELDAREL_Discover_EventArgs> LoginEvent;
        public event EventHandler<MELDAREL_Discover_EventArgs> HeartBeatEvent;

        // Constructor
        public MELDAREL_Discover_Protocol_Session()
        {
            Id = 0;
            Device = new MELDAREL_Device_t();
            loginResult = "";
            State = 0;
            // 255 is none of the codes that SetLoginResult handles.
            Result = 255;
        }

        public MELDAREL_Discover_Protocol_Session(ushort ID, MELDAREL_Device_t device)
        {
            Id = ID;
            Device = device;
            loginResult = "";
        }

        /// <summary>
        /// Example: result 0x01 sets State to 0 and the text to Busy without touching any heartbeat
        /// loop. An unhandled code such as 0x03 clears the text and leaves State as it was.
        /// LoginEvent is raised for every code.
        /// </summary>
        public void SetLoginResult(ushort id, byte result)
        {
            Result = result;
            Id = id;

            switch (Result)
            {
                case 0x00:  // Logged
                    loginResult = "Logged";
                    State = MELDAREL_Discover_Protocol_Session_State.MELDAREL_SESSION_LOGGED_IN;

                    // Starts the heartbeat thread, after stopping one left from an earlier login
                    Dispose();
                    // A new source for each login, so cancelling an old loop cannot stop this one.
                    cts = new CancellationTokenSource();
                    ThreadPool.QueueUserWorkItem(Heartbeat, cts.Token);
                    break;

                case 0x01:  // Busy
                    State = 0;
                    loginResult = "Busy";
                    Result = 0x01;
                    break;

                case 0x02:  // Error
                    loginResult = "Error";
                    State = 0;
                    Result = 0x02;
                    break;

                case 0x04:  // Session Timeout
                    loginResult = "Session Timed Out (Missing Alive)";
                    State = 0;
                    Result = 0x04;
                    break;

                default:
                    loginResult = "";
                    break;
            }

            MELDAREL_Discover_EventArgs e = new MELDAREL_Discover_EventArgs(Result);
            LoginEvent.Invoke(this, e);
        }

        // Threads
        private DateTime lastHeartBeat_ACK = new DateTime();

        /// <summary>
        /// Runs on a pool thread until its token is cancelled. The timeout branch ends the session
        /// itself, which cancels this same token and stops the loop.
        /// </summary>
        private void Heartbeat(object obj)
        {
            CancellationToken Token = (CancellationToken)obj;

            // Starts the clock now; otherwise the default DateTime would trip the 10-second check
            // on the first pass.
            Heartbeat_ACK();

            MELDAREL_Discover_EventArgs e = new MELDAREL_Discover_EventArgs(0x00);

            while (!Token.IsCancellationRequested)
            {
                HeartBeatEvent.Invoke(this, e);

                Thread.Sleep(1000);

                TimeSpan t = (DateTime.Now - lastHeartBeat_ACK);

                // Example: an ACK 11 seconds old reports result 0x04, which sets State to 0 and
                // raises LoginEvent, before End stops the loop.
                if (t.TotalSeconds > 10)
                {
                    SetLoginResult(this.Id, 0x04);
                    End();
                }
            }
        }

        public void Heartbeat_ACK()
        {
            lastHeartBeat_ACK = DateTime.Now;
        }

        /// <summary>
        /// Unlike Dispose, End also clears Id and State. Both do nothing once cts is null, so a
        /// second call changes nothing.
        /// </summary>
        public void End()
        {
            lock (ctsLock)
            if (cts != null)
            {
                Id = 0;
                State = 0;
                cts.Cancel();
                cts.Dispose();
                cts = null;
            }
        }

        public void Dispose()
        {
            lock (ctsLock)
            if (cts != null)
            {
                cts.Cancel();
                cts.Dispose();
                cts = null;
            }
        }
    }

}
