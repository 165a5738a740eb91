using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using MELDAREL.Tools;
using System.Reflection;
using System.Runtime.CompilerServices;
using static RalreNor.Content;

namespace RalreNor
{
    // MELDAREL Discover object
    // Each instance of this object handles only one interface's connection
    public class MELDAREL_Discover : IDisposable
    {
        public enum Error_Codes { NO_ERROR = 0 }
        public enum Session_States { LOGGED_IN = MELDAREL_Discover_Protocol_Session.MELDAREL_Discover_Protocol_Session_State.MELDAREL_SESSION_LOGGED_IN }

        MELDAREL.Tools.UDP sckM;

        /// <summary>
        /// Filled by the socket callback and drained by the processing loop, each under a lock on
        /// the queue. Only packets whose header validates are queued.
        /// </summary>
        Queue<byte[]> commandQueue;

        MELDAREL_Discover_Protocol_Header header;
        MELDAREL_Discover_Protocol_Discover_Request discoverRequest;
        MELDAREL_Discover_Protocol_Extended_Discover_Request extendedDiscoverRequest;
        MELDAREL_Discover_Protocol_Identify_Request identifyRequest;
        MELDAREL_Discover_Protocol_Login_Request loginRequest;
        MELDAREL_Discover_Protocol_Login login;
        MELDAREL_Discover_Protocol_Heartbeat heartbeat;
        MELDAREL_Discover_Protocol_Config configRequest;
        MELDAREL_Discover_Protocol_Logout logout;
        MELDAREL_Discover_Protocol_Software_Reset softwareReset;
        MELDAREL_Discover_Protocol_Enable_Broadcast enableBroadcast;
        MELDAREL_Discover_Protocol_Disable_Broadcast disableBroadcast;
        List<MELDAREL_Device_Timed> deviceList;
        List<MELDAREL_Device_ACSI> ACSIDeviceList;
        MELDAREL_Discover_Protocol_Session session;
        /// <summary>
        /// Bit flags for replies still awaited. 0x1 means a login response is awaited after
        /// SendLoginReq, 0x2 means a login ack is awaited after SendLogin, and 0x4 means a
        /// configuration ack is awaited after SendConfig. Each is cleared by its reply or by a 2
        /// second timeout in ProcessingQueueCallback.
        /// </summary>
        UInt32 runtimeFlags;
        /// <summary>
        /// Time of the last login or config send, used by the 2 second timeouts.
        /// </summary>
        DateTime lastNetworkTimestamp;
        bool requestUnicastResponse;
        bool unicastRequest;

        public event EventHandler DeviceListChangedEvent;
        public event EventHandler DeviceACSIListChangedEvent;
        public event EventHandler<MELDAREL_Discover_EventArgs> SessionLoginEvent;
        public event EventHandler<MELDAREL_Discover_EventArgs> ConfigAckEvent;

        CancellationTokenSource cts = new CancellationTokenSource();
        //MELDAREL_Discover new constructor
        public MELDAREL_Discover()
        {
            MELDAREL_Discover_internal_constructor(string.Empty, false, false);
        }

        /**
         *      MELDAREL_Discover constructor
         * 
         *      networkInterfaceName    :        The network adapter ID (name) as string
         *      unicastRequest          :        True = unicast sent, false = multicast sent
         *      requestUnicastResponse  :        True = unicast replies, false = multicast replies
         *      
         */
        public MELDAREL_Discover(string networkInterfaceName, bool unicastRequest, bool requestUnicastResponse)
        {
            MELDAREL_Discover_internal_constructor(networkInterfaceName, unicastRequest, requestUnicastResponse);
        }

        //MELDAREL_Discover constructor
        private void MELDAREL_Discover_internal_constructor(string networkInterfaceName, bool unicastRequest, bool requestUnicastResponse)
        {
            // This covers the case where the socket already exists. The old socket is closed
            // before a new one is created on the same local port.
            if (sckM != null)
                sckM.Close();

            runtimeFlags = 0;
            header = new MELDAREL_Discover_Protocol_Header();
            discoverRequest = new MELDAREL_Discover_Protocol_Discover_Request();
            extendedDiscoverRequest = new MELDAREL_Discover_Protocol_Extended_Discover_Request();
            identifyRequest = new MELDAREL_Discover_Protocol_Identify_Request();
            loginRequest = new MELDAREL_Discover_Protocol_Login_Request();
            login = new MELDAREL_Discover_Protocol_Login();
            heartbeat = new MELDAREL_Discover_Protocol_Heartbeat();
            configRequest = new MELDAREL_Discover_Protocol_Config();
            logout = new MELDAREL_Discover_Protocol_Logout();
            softwareReset = new MELDAREL_Discover_Protocol_Software_Reset();
            enableBroadcast = new MELDAREL_Discover_Protocol_Enable_Broadcast();
            disableBroadcast = new MELDAREL_Discover_Protocol_Disable_Broadcast();
            session = new MELDAREL_Discover_Protocol_Session();

            session.LoginEvent += Session_LoginEvent;
            session.HeartBeatEvent += Session_HeartBeatEvent;

            commandQueue = new Queue<byte[]>();
            // The processing loop runs on a pool thread until cts is cancelled in Dispose. Every
            // received packet is handled there, so the events it raises fire on that thread, not
            // the UI thread.
            ThreadPool.QueueUserWorkItem(this.ProcessingQueueCallback, cts.Token);

            deviceList = new List<MELDAREL_Device_Timed>();
            ACSIDeviceList = new List<MELDAREL_Device_ACSI>();

            sckM = new MELDAREL.Tools.UDP();
            sckM.RemoteHost = "224.0.2.11";
            sckM.RemotePort = 60001;
            sckM.LocalPort = 60002;

            // The constructor argument must be a valid, non-null, empty string (to select the first adapter) or the ID of a valid interface
            if (networkInterfaceName != null && networkInterfaceName.Length > 0)
            {
                sckM.SelectNetworkInterface(networkInterfaceName);
            }

            // The multicast group is joined only after binding to local port 60002. Replies to
            // both unicast and multicast requests arrive on that socket.
            sckM.Bind();
            sckM.AddMulticast(IPAddress.Parse("224.0.2.11"));

            // Adding the DataArrival event with call back response.
            sckM.DataArrival += new UDP.DataArrivalEventHandler(this.DataArrivalEventHandler);

            this.requestUnicastResponse = requestUnicastResponse;
            this.unicastRequest = unicastRequest;
        }

        /// <summary>
        /// This returns the live session, not a copy, so callers can watch its state and subscribe
        /// to its events.
        /// </summary>
        public MELDAREL_Discover_Protocol_Session GetSession()
        {
            return session;
        }

        private void Session_HeartBeatEvent(object sender, EventArgs e)
        {
            if (session != null)
            {
                // Heartbeats are sent only with a nonzero session Id. SendHeartBeat also requires
                // the logged-in state.
                if (session.Id != 0)
                    SendHeartBeat();
            }
        }

        private void Session_LoginEvent(object sender, MELDAREL_Discover_EventArgs e)
        {
            // Logins are forwarded to subscribers with this object as the sender, not the session.
            if (sender != null)
            {
                if (SessionLoginEvent != null)
                    SessionLoginEvent(this, e);
            }
        }

        public void Dispose()
        {
            // Discover shuts down not because of user action. The processing loop is cancelled
            // first, then the heartbeats are ended, before the session is dropped
            cts.Cancel();
            session.Dispose();
            session = null;
            if (sckM != null) sckM.Close();
            cts.Dispose();
        }

        /**
         *      SendRequest
         * 
         *      Send a discover request as multicast
         *      
         */
        public void SendRequest()
        {
            // The unicast-response flag is written into the request on every send, so changes from
            // SetUnicastResponse apply right away.
            discoverRequest.SetUnicastResponse(Convert.ToByte(requestUnicastResponse));
            sckM.SendData(discoverRequest.GetSerializedPacket(), IPAddress.Parse("224.0.2.11"), 60001);
        }

        /**
         *      SendACSIRequest
         * 
         *      Send an extended discover request as multicast to port 60001
         *      
         */
        public void SendACSIRequest()
        {
            extendedDiscoverRequest.SetUnicastResponse(Convert.ToByte(requestUnicastResponse));
            sckM.SendData(extendedDiscoverRequest.GetSerializedPacket(), IPAddress.Parse("224.0.2.11"), 60001);
        }


        /**
         *      SendRequest
         * 
         *      Send a discover request as unicast
         *      
         *      unicastRequestAddress    :       Address to request the unicast
         *      
         
         */
        public void SendRequest(IPAddress unicastRequestAddress)
        {
            // A null address sends nothing.
            if (unicastRequestAddress != null)
            {
                discoverRequest.SetUnicastResponse(Convert.ToByte(requestUnicastResponse));
                sckM.SendData(discoverRequest.GetSerializedPacket(), unicastRequestAddress, 60001);
            }
        }

        /**
         *      SendIdentify
         * 
         *      Send an identify request to a given device
         *      
         *      device      :       Device to send identification to
         */
        public void SendIdentify(MELDAREL_Device_t device)
        {
            if (device != null)
            {
                // In unicast mode the packet goes straight to the device's IP and the MAC field is
                // all zeros. In multicast mode every device hears it, so the MAC selects the
                // target. The same pattern is used by the other session commands.
                identifyRequest.SetMacAddress(unicastRequest == true ? new byte[6] : device.MACAddressInByte);
                sckM.SendData(identifyRequest.GetSerializedPacket(), (unicastRequest == true ? device.IPAddressEffective : IPAddress.Parse("224.0.2.11")), 60001);
            }
        }

        /**
         *      SendLoginReq
         * 
         *      Send a login request to a given device
         *      
         *      device      :   Device to login
         */
        public void SendLoginReq(MELDAREL_Device_t device)
        {
            if (device != null)
            {
                session.Device = device;
                // Id 0 means no session. Heartbeats and the other session commands refuse to send
                // until the login response supplies a nonzero Id.
                session.Id = 0;
                // Arms bit 0 so the next login response (code 5) is accepted. It also starts the 2
                // second login timeout.
                runtimeFlags |= 0x00000001;
                lastNetworkTimestamp = DateTime.Now;
                loginRequest.SetUnicastResponse(Convert.ToByte(requestUnicastResponse));
                loginRequest.SetMacAddress(unicastRequest == true ? new byte[6] : device.MACAddressInByte);
                sckM.SendData(loginRequest.GetSerializedPacket(), (unicastRequest == true ? device.IPAddressEffective : IPAddress.Parse("224.0.2.11")), 60001);
            }
        }


        /**
        *      SendLogin
        * 
        *      Private function to send a login when the session has been respond  
        *      
        */
        private void SendLogin()
        {
            login.SetSessionID(session.Id);
            login.SetUnicastResponse(Convert.ToByte(requestUnicastResponse));
            login.SetMacAddress(unicastRequest == true ? new byte[6] : session.Device.MACAddressInByte);
            runtimeFlags |= 0x00000002;
            lastNetworkTimestamp = DateTime.Now;
            sckM.SendData(login.GetSerializedPacket(), (unicastRequest == true ? session.Device.IPAddressEffective : IPAddress.Parse("224.0.2.11")), 60001);
        }

        private void SendHeartBeat()
        {
            if (session != null)
            {
                if (session.Id != 0 && session.Device != null && session.State == MELDAREL_Discover_Protocol_Session.MELDAREL_Discover_Protocol_Session_State.MELDAREL_SESSION_LOGGED_IN)
                {
                    heartbeat.SetUnicastResponse(Convert.ToByte(requestUnicastResponse));
                    heartbeat.SetMacAddress(unicastRequest == true ? new byte[6] : session.Device.MACAddressInByte);
                    sckM.SendData(heartbeat.GetSerializedPacket(), (unicastRequest == true ? session.Device.IPAddressEffective : IPAddress.Parse("224.0.2.11")), 60001);
                }
            }
        }

        public void SendSoftwareReset()
        {
            if (session != null)
            {
                if (session.Id != 0 && session.Device != null && session.State == MELDAREL_Discover_Protocol_Session.MELDAREL_Discover_Protocol_Session_State.MELDAREL_SESSION_LOGGED_IN)
                {
                    softwareReset.SetMacAddress(unicastRequest == true ? new byte[6] : session.Device.MACAddressInByte);
                    // Only this command swaps the session ID to network byte order before setting
                    // it. The other Set calls pass session.Id unchanged.
                    softwareReset.SetSessionID((ushort)IPAddress.HostToNetworkOrder((short)session.Id));
                    sckM.SendData(softwareReset.GetSerializedPacket(), (unicastRequest == true ? session.Device.IPAddressEffective : IPAddress.Parse("224.0.2.11")), 60001);
                }
            }
        }

        public void SendEnableBroadcast(MELDAREL_Device_t device, bool multicast)
        {
            if (device != null)
            {
                enableBroadcast.SetMacAddress(device.MACAddressInByte);
                // Enable broadcast always carries the real MAC, even when sent unicast. The
                // multicast argument chooses the group or the device IP.
                sckM.SendData(enableBroadcast.GetSerializedPacket(), (multicast == true ? IPAddress.Parse("224.0.2.11") : device.IPAddressEffective), 60001);
            }
        }

        public void SendDisableBroadcast(MELDAREL_Device_t device)
        {
            if (device != null)
            {
                disableBroadcast.SetMacAddress(device.MACAddressInByte);
                // Disable broadcast always goes to the multicast group with the device MAC,
                // whatever the unicast setting.
                sckM.SendData(disableBroadcast.GetSerializedPacket(), IPAddress.Parse("224.0.2.11"), 60001);
            }
        }

        public void SendConfig(MELDAREL_Device_t device)
        {
            if (session != null)
            {
                if (session.Id != 0 && session.Device != null && session.State == MELDAREL_Discover_Protocol_Session.MELDAREL_Discover_Protocol_Session_State.MELDAREL_SESSION_LOGGED_IN)
                {
                    configRequest.SetUnicastResponse(Convert.ToByte(requestUnicastResponse));
                    // The session must be logged in, but the parameters and, in unicast mode, the
                    // destination come from the device argument. The MAC comes from
                    // session.Device. Both should refer to the same unit.
                    configRequest.SetParams(session.Id,
                            device.IPAddressStatic,
                            device.SubnetMask,
                            device.Gateway,
                            device.NetworkFlags);
                    configRequest.SetMacAddress(unicastRequest == true ? new byte[6] : session.Device.MACAddressInByte);

                    sckM.SendData(configRequest.GetSerializedPacket(), (unicastRequest == true ? device.IPAddressEffective : IPAddress.Parse("224.0.2.11")), 60001);
                    // The flag and timestamp are set after the send, so the 2 second config
                    // timeout starts once the packet is out.
                    runtimeFlags |= 0x00000004;
                    lastNetworkTimestamp = DateTime.Now;
                }
            }
        }

        //Close the session
        //Function will retry disabling broadcast while the device's 0x02 network flag is clear
        public async void EndSession(bool broadcastReject)
        {
            byte BroadcastRejectRetries = 10;

            // The pre-decrement gives at most 9 disable sends, 500 ms apart, about 4.5 s. The loop
            // stops early once bit 0x02 of the device's NetworkFlags is set. That value is the one
            // held by session.Device, which AddDeviceToList points at the entry that replaces it.
            while (broadcastReject == true && (--BroadcastRejectRetries > 0) && session.Device != null && ((session.Device.NetworkFlags & 0x02) == 0))
            {
                SendDisableBroadcast(session.Device);
                await Task.Delay(500);
            }

            if (session.Device != null)
            {
                logout.SetMacAddress(unicastRequest == true ? new byte[6] : session.Device.MACAddressInByte);
                sckM.SendData(logout.GetSerializedPacket(), (unicastRequest == true ? session.Device.IPAddressEffective : IPAddress.Parse("224.0.2.11")), 60001);
                // The session is ended locally right after the logout is sent, without waiting for
                // any reply.
                session.End();
            }
        }

        /// <summary>
        /// This takes effect from the next send. Packets already sent keep the mode they had.
        /// </summary>
        public void SetUnicastResponse(bool requestUnicastResponse)
        {
            this.requestUnicastResponse = requestUnicastResponse;
        }

        public void SetUnicastRequest(bool unicastRequest)
        {
            this.unicastRequest = unicastRequest;
        }

        // Handling the event and data echo
        public void DataArrivalEventHandler(ushort databytes)
        {
            //Delay of 10 ms to spare CPU time.
            Thread.Sleep(10);
            byte[] temp = new byte[databytes];

            //Reading the data from the UDP client.
            sckM.GetData(ref temp);

            //Check with me, if I have something or not.
            if (temp.Length != 0)
            {
                AddReceivedCommand(temp);
            }
        }

        /**
         *      AddReceivedCommand
         * 
         *      Add a command to the input queue
         *      
         *      command     :     received command in byte stream format
         */
        private void AddReceivedCommand(byte[] command)
        {
            // If the command is null, or there is no data, don't add the command
            // If command has incorrect character code, don't add the command
            if (command != null && command.Length > 0 &&  ValidateCommand(command))
                lock (commandQueue) commandQueue.Enqueue(command);
        }

        /**
         *      ValidateCommand
         * 
         *      function to check if the character code is valid before queueing
         *      
         *      command   :    received command in byte stream format
         */
        private bool ValidateCommand(byte[] command)
        {
            bool commandValid = false;  // Assume that the command is not valid by default

            if (command != null && command.Length > 0)
            {
                // ValidateHeader receives the buffer by ref, so whatever it does to the array is
                // what gets queued.
                commandValid = header.ValidateHeader(ref command);  // Checks if the command has correct character code
            }

            return commandValid;    // Returns true if the character code is correct
        }

        /**
         *      ProcessingQueueCallback
         */
        private void ProcessingQueueCallback(object? obj)
        {
            CancellationToken token = (CancellationToken)obj!;

            // The initial 1518-byte buffer is replaced by each dequeued packet.
            byte[] temp = new byte[1518];
            MELDAREL_Discover_Protocol_Header rh = new MELDAREL_Discover_Protocol_Header();
            MELDAREL_Discover_Protocol_Discover_Response dr = new MELDAREL_Discover_Protocol_Discover_Response();
            MELDAREL_Discover_Protocol_Extended_Discover_Response edr = new MELDAREL_Discover_Protocol_Extended_Discover_Response();
            MELDAREL_Discover_Protocol_Login_Response lr = new MELDAREL_Discover_Protocol_Login_Response();
            MELDAREL_Discover_Protocol_Login_ACK loginAck = new MELDAREL_Discover_Protocol_Login_ACK();
            MELDAREL_Discover_Protocol_Config_ACK configAck = new MELDAREL_Discover_Protocol_Config_ACK();

            while (!token.IsCancellationRequested)
            {
                if (commandQueue != null)
                {
                    // If the queue has items
                    if (commandQueue.Count > 0)
                    {
                        byte commandCode;

                        // Dequeue the queue 
                        lock (commandQueue) temp = commandQueue.Dequeue();

                        if (temp != null)
                        {
                            rh.SetSerializedHeader(temp);
                            commandCode = rh.GetCommandCode();

                            switch (commandCode)
                            {
                                // Find-me responses share the discover layout and are marked with
                                // FindMe.
                                case 16:      //find me response
                                    dr.SetSerializedPacket(temp);
                                    AddDeviceToList(dr, true);
                                    break;
                                case (byte)CommandCode.DISCOVER_RESPONSE:  //device discover
                                    dr.SetSerializedPacket(temp);
                                    AddDeviceToList(dr);
                                    break;
                                case (byte)CommandCode.LOGIN_RESPONSE:  //login response
                                    if ( ((runtimeFlags & 0x00000001) == 0) )
                                        break;
                                    // Clearing bit 0 before parsing means a second login response
                                    // to the same request is dropped. Bit 0 is the only place that
                                    // arms this case, and only SendLoginReq sets it.
                                    runtimeFlags &= 0xFFFFFFFE;
                                    lr.SetSerializedPacket(temp);
                                    Login_Resp_t tempResp = lr.GetResponse();
                                    if (tempResp.result == 0)
                                    {   // If login successful, send login, else, signal session login result with fail
                                        // The Id must be stored before SendLogin, which copies it
                                        // into the login packet and later compares it with the
                                        // ack.
                                        session.Id = tempResp.sessionId;
                                        SendLogin();
                                    }
                                    else
                                    {
                                        // A nonzero result ends the login here. Login and ack
                                        // steps are not sent.
                                        session.SetLoginResult(tempResp.sessionId, tempResp.result);
                                    }

                                    break;
                                case 7:       //login ack
                                    if ( ((runtimeFlags & 0x00000002) == 0 ))
                                        break;
                                    // Clearing bit 1 means only the first ack after SendLogin is
                                    // processed. Later acks are ignored until another login is
                                    // sent.
                                    runtimeFlags &= 0xFFFFFFFD;
                                    // This refreshes the timestamp, although bit 1 is already
                                    // clear at this point, so the timeout check below no longer
                                    // watches this step.
                                    lastNetworkTimestamp = DateTime.Now;
                                    loginAck.SetSerializedPacket(temp);
                                    byte result = loginAck.GetResult();
                                    // A login ack counts only if it carries the session ID sent in
                                    // SendLogin. Any other ID is reported as result 2, even if the
                                    // device reported success.
                                    if (login.GetSessionID() != loginAck.GetSessionID())   // SessionID does not match
                                        result = 2;  // Return Login fail
                                    session.SetLoginResult(login.GetSessionID(), result);
                                    break;

                                case 10:      //heartbeat ack
                                    session.Heartbeat_ACK();
                                    break;
                                case (byte)CommandCode.CONFIG_ACK:  //configuration ack
                                    // A configuration ack is accepted only while a SendConfig is
                                    // pending (bit 2). Acks that arrive unasked are ignored.
                                    if ( ((runtimeFlags & 0x00000004) == 0) )
                                        break;
                                    configAck.SetSerializedPacket(temp);
                                    MELDAREL_Discover_EventArgs e = new MELDAREL_Discover_EventArgs(configAck.GetResult());
                                    runtimeFlags &= 0xFFFFFFFB;
                                    // Exceptions thrown by ConfigAckEvent handlers are swallowed
                                    // so that a faulty subscriber cannot end the processing loop.
                                    try
                                    {
                                        if (ConfigAckEvent != null)
                                            ConfigAckEvent(this, e);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    break;
                                case (byte)CommandCode.EXTENDED_DISCOVER_RESPONSE:  //device extended discover
                                    edr.SetSerializedPacket(temp);
                                    AddDeviceToACSIList(edr);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    // The pending steps share one timestamp and are checked with else-if, so only
                    // the lowest set bit is timed. Each step gets about 2 seconds, for example a
                    // login request sent at 12:00:00.0 with no reply is failed with result 4 at
                    // the first pass after 12:00:02.0.
                    if ( (runtimeFlags & 0x00000001) != 0) {
                        if ( (DateTime.Now - lastNetworkTimestamp).TotalSeconds > 2 ) {
                            // Result 4 marks a timeout. It is reported with the session ID last
                            // set on the login packet, which may be from an earlier session while
                            // still in the login request step.
                            session.SetLoginResult(login.GetSessionID(), 4);
                            runtimeFlags &= 0xFFFFFFFE;
                        }
                    }
                    else if ( (runtimeFlags & 0x00000002) != 0) {
                        if ( (DateTime.Now - lastNetworkTimestamp).TotalSeconds > 2 ) {
                            session.SetLoginResult(login.GetSessionID(), 4);
                            runtimeFlags &= 0xFFFFFFFD;
                        }
                    }
                    else if ( (runtimeFlags & 0x00000004) != 0) {
                        // A config that times out is dropped silently; ConfigAckEvent is never
                        // raised for it.
                        if ( (DateTime.Now - lastNetworkTimestamp).TotalSeconds > 2 ) {
                            runtimeFlags &= 0xFFFFFFFB;
                        }
                    }
                }
                // The reference is dropped so the packet can be collected while the loop sleeps.
                temp = null;            // Clearing the data
                Thread.Sleep(10);
            }
            // Packets still queued at cancellation are discarded unprocessed.
            lock (commandQueue) commandQueue.Clear();   // Clearing the queue when Cancellation is requested
        }

        public List<MELDAREL_Device_Timed> GetDeviceList()
        {
            return deviceList;
        }

        public List<MELDAREL_Device_ACSI> GetACSIDeviceList()
        {
            return ACSIDeviceList;
        }

        /**
         *      AddDeviceToList
         * 
         *      Add a device to the device list, from a discover response
         *      
         *      device    :    discover response
         */
        private void AddDeviceToList(MELDAREL_Discover_Protocol_Discover_Response deviceResponse, bool findMe = false)
        {
            Discover_Resp_t temp = deviceResponse.GetData();
            MELDAREL_Device_Timed newDevice = new MELDAREL_Device_Timed();
            MELDAREL_Device_Timed existingDev;

            CopyDiscoverRespToMELDARELDevice(ref temp, ref newDevice);
            newDevice.FindMe = findMe;
            // Devices are keyed by the MAC text produced by BitConverter, for example
            // "00-1A-2B-3C-4D-5E". A device that changes IP but keeps its MAC replaces its entry.
            // The list is locked while it is searched and changed, as the callers that sort,
            // clear or merge V1 replies into it from the UI thread lock it too.
            lock (deviceList)
            {
                existingDev = deviceList.Find(x => x.MACAddress == newDevice.MACAddress);

                // Verifying that the device already exists
                if (existingDev == null)
                {
                    deviceList.Add(newDevice);
                }
                else if (!existingDev.SameValueAs(newDevice))/* check if the existing device has the same parameter as the new one so that the UI leaves highlighted the cells that have been change
                                                                   The parameters should be the same according with the discovery protocol but also when changing the name the flags changes*/
                {
                    // Find the position of the previous element and replace it with the new one.
                    int index = deviceList.IndexOf(existingDev);
                    // A changed device is replaced at the same index so the row keeps its position.
                    // The new object carries fresh values, and its own lastSeen and lastSeenData are
                    // set in the copy.
                    deviceList.Remove(existingDev);
                    deviceList.Insert(index, newDevice);
                    // A session opened on the old entry follows it to the new one.
                    if (session != null && session.Device == existingDev)
                        session.Device = newDevice;
                }
                else
                {
                    //If the the device is the same, update the "last seen" time
                    existingDev.lastSeen = DateTime.Now.ToString("HH:mm:ss");
                    existingDev.lastSeenData = DateTime.Now;


                }
            }
            

            // The event fires on every response, including when only lastSeen changed.
            if (DeviceListChangedEvent != null)
                DeviceListChangedEvent(this, EventArgs.Empty);
        }

        private void AddDeviceToACSIList(MELDAREL_Discover_Protocol_Extended_Discover_Response deviceResponse)
        {
            Extended_Discover_Resp_t temp = deviceResponse.GetData();
            MELDAREL_Device_ACSI newDevice = new MELDAREL_Device_ACSI();
            MELDAREL_Device_ACSI existingDev;

            CopyExtendedDiscoverRespToMELDARELDevice(ref temp, ref newDevice);

            lock (ACSIDeviceList)
            {
                existingDev = ACSIDeviceList.Find(x => x.MACAddress == newDevice.MACAddress);

                // Verifying that the device already exists
                if (existingDev == null)
                {
                    ACSIDeviceList.Add(newDevice);
                }
                else if (!existingDev.SameACSIValueAs(newDevice))/* check if the existing device has the same parameter as the new one so that the UI leaves highlighted the cells that have been change
                                                                   The parameters should be the same according with the discovery protocol but also when changing the name the flags changes*/
                {
                    // Find the position of the previous element and replace it with the new one.
                    int index = ACSIDeviceList.IndexOf(existingDev);
                    ACSIDeviceList.Remove(existingDev);
                    ACSIDeviceList.Insert(index, newDevice);
                }
                else
                {
                    //If the the device is the same, update the "last seen" time
                    existingDev.lastSeen = DateTime.Now.ToString("HH:mm:ss");
                    existingDev.lastSeenData = DateTime.Now;


                }
            }
            

            if (DeviceACSIListChangedEvent != null)
                DeviceACSIListChangedEvent(this, EventArgs.Empty);
        }

        private void CopyDiscoverRespToMELDARELDevice(ref Discover_Resp_t resp, ref MELDAREL_Device_Timed dev)
        {
            // The model code arrives in network byte order and is swapped before the cast.
            dev.ModelCode = (MELDAREL_Device_Types)IPAddress.NetworkToHostOrder((int)resp.devModelCode);
            dev.ModelText = Encoding.Default.GetString(resp.devModelText).Trim('\0');
            dev.FirmwareVersion = Encoding.Default.GetString(resp.deviceFwVerText).Trim('\0');
            dev.FirmwareDate = Encoding.Default.GetString(resp.deviceFwDateText).Trim('\0');
            dev.FirmwareTime = Encoding.Default.GetString(resp.deviceFwTimeText).Trim('\0');
            dev.SerialNumber = Encoding.Default.GetString(resp.serialNumber).Trim('\0');
            dev.Location = Encoding.Default.GetString(resp.location).Trim('\0');
            // The MACAddress text is the list key. MACAddressInByte is the copy placed in outgoing
            // packets.
            dev.MACAddress = BitConverter.ToString(resp.macAddress);
            Array.Copy(resp.macAddress, dev.MACAddressInByte, 6);
            // Each address is rebuilt by parsing the text form of the received field.
            dev.IPAddressEffective = IPAddress.Parse(resp.ipAddressEffective.ToString());
            dev.IPAddressStatic = IPAddress.Parse(resp.ipAddressStatic.ToString());
            dev.SubnetMask = IPAddress.Parse(resp.ipSubnetMask.ToString());
            dev.Gateway = IPAddress.Parse(resp.ipGateway.ToString());
            dev.lastSeen = DateTime.Now.ToString("HH:mm:ss");
            dev.lastSeenData = DateTime.Now;
            // NetworkFlags is kept in host byte order, which is what the 0x02 test in EndSession
            // reads.
            dev.NetworkFlags = (uint)IPAddress.NetworkToHostOrder((int)resp.networkFlags);
			dev.bootloaderVersion = Encoding.Default.GetString(resp.bootloaderVerText).Trim('\0');
        }

        private void CopyExtendedDiscoverRespToMELDARELDevice(ref Extended_Discover_Resp_t resp, ref MELDAREL_Device_ACSI dev)
        {
            dev.ModelCode = (MELDAREL_Device_Types)IPAddress.NetworkToHostOrder((int)resp.discover.devModelCode);
            dev.ModelText = Encoding.Default.GetString(resp.discover.devModelText).Trim('\0');
            dev.FirmwareVersion = Encoding.Default.GetString(resp.discover.deviceFwVerText).Trim('\0');
            dev.FirmwareDate = Encoding.Default.GetString(resp.discover.deviceFwDateText).Trim('\0');
            dev.FirmwareTime = Encoding.Default.GetString(resp.discover.deviceFwTimeText).Trim('\0');
            dev.SerialNumber = Encoding.Default.GetString(resp.discover.serialNumber).Trim('\0');
            dev.Location = Encoding.Default.GetString(resp.discover.location).Trim('\0');
            dev.MACAddress = BitConverter.ToString(resp.discover.macAddress);
            Array.Copy(resp.discover.macAddress, dev.MACAddressInByte, 6);
            dev.IPAddressEffective = IPAddress.Parse(resp.discover.ipAddressEffective.ToString());
            dev.IPAddressStatic = IPAddress.Parse(resp.discover.ipAddressStatic.ToString());
            dev.SubnetMask = IPAddress.Parse(resp.discover.ipSubnetMask.ToString());
            dev.Gateway = IPAddress.Parse(resp.discover.ipGateway.ToString());
            dev.lastSeen = DateTime.Now.ToString("HH:mm:ss");
            dev.lastSeenData = DateTime.Now;
            dev.NetworkFlags = (uint)IPAddress.NetworkToHostOrder((int)resp.discover.networkFlags);
            dev.bootloaderVersion = Encoding.Default.GetString(resp.discover.bootloaderVerText).Trim('\0');
            dev.devErrorFlags = resp.devErrorFlags;
            dev.sysErrorFlags = resp.sysErrorFlags;
            dev.devUID = resp.devUID;
            dev.domainUID = resp.domainUID;
            dev.domainName = Encoding.Default.GetString(resp.domainName).Trim('\0');
            dev.micCount = resp.micCount;
            // The array is sized by micCount. If fewer models were received, the extra entries
            // keep the enum's default value.
            dev.micModels = new MELDAREL_Device_Types[dev.micCount];
            for(int x = 0; resp.micModels != null && x < dev.micCount && x < resp.micModels.Length; x++)
            {
                dev.micModels[x] = (MELDAREL_Device_Types)resp.micModels[x];
            }
            dev.clusterID = resp.clusterID;
            dev.clusterName = Encoding.Default.GetString(resp.clusterName).Trim('\0');
            dev.ACSINetCompatible = resp.ACSINetCompatible;
        }

        public void PrintDeviceList()
        {
            foreach (MELDAREL_Device_Timed item in deviceList)
            {
                Console.WriteLine($"{item.ModelText}\t{item.FirmwareVersion}\t{item.SerialNumber}\t{item.Location}\t{item.MACAddress}\t{item.IPAddressEffective}\t{item.SubnetMask}\t{item.Gateway}\t{item.lastSeen}");
            }
        }

        public void OrderDeviceList(bool ascending, string propertyName)
        {
            if (deviceList != null && deviceList.Count > 1)
            {
                // An unknown propertyName makes GetProperty return null, and reading Name then
                // throws. A known property with no case below leaves the list unchanged.
                var property = typeof(MELDAREL_Device_Timed).GetProperty(propertyName)!.Name;

                // The list is sorted under its lock, so a reply added meanwhile waits.
                lock (deviceList)
                switch (property)
                {
                    case "SerialNumber":
                        if (ascending)
                        {
                            // These comparisons throw if a compared field is null.
                            deviceList.Sort((d1, d2) => d1.SerialNumber.CompareTo(d2.SerialNumber));
                        }
                        else
                        {
                            deviceList.Sort((d1, d2) => d2.SerialNumber.CompareTo(d1.SerialNumber));
                        }
                        break;
                    case "FirmwareVersion":
                        if (ascending)
                        {
                            deviceList.Sort((d1, d2) => d1.FirmwareVersion.CompareTo(d2.FirmwareVersion));
                        }
                        else
                        {
                            deviceList.Sort((d1, d2) => d2.FirmwareVersion.CompareTo(d1.FirmwareVersion));
                        }
                        break;
                    case "ModelText":
                        if (ascending)
                        {
                            deviceList.Sort((d1, d2) => d1.ModelText.CompareTo(d2.ModelText));
                        }
                        else
                        {
                            deviceList.Sort((d1, d2) => d2.ModelText.CompareTo(d1.ModelText));
                        }
                        break;
                    case "Location":
                        if (ascending)
                        {
                            deviceList.Sort((d1, d2) => d1.Location.CompareTo(d2.Location));
                        }
                        else
                        {
                            deviceList.Sort((d1, d2) => d2.Location.CompareTo(d1.Location));
                        }
                        break;
                    case "MACAddress":
                        if (ascending)
                        {
                            deviceList.Sort((d1, d2) => d1.MACAddress.CompareTo(d2.MACAddress));
                        }
                        else
                        {
                            deviceList.Sort((d1, d2) => d2.MACAddress.CompareTo(d1.MACAddress));
                        }
                        break;
                    // lastSeen is "HH:mm:ss" text. It sorts in time order within one day, but
                    // times after midnight sort before the previous evening's.
                    case "lastSeen":
                        if (ascending)
                        {
                            deviceList.Sort((d1, d2) => d1.lastSeen.CompareTo(d2.lastSeen));
                        }
                        else
                        {
                            deviceList.Sort((d1, d2) => d2.lastSeen.CompareTo(d1.lastSeen));
                        }
                        break;
                    case "IPAddressEffective":
                        if (ascending)
                        {
                            deviceList.Sort((d1, d2) => d1.IPAddressEffective.ToString().CompareTo(d2.IPAddressEffective.ToString()));
                        }
                        else
                        {
                            deviceList.Sort((d1, d2) => d2.IPAddressEffective.ToString().CompareTo(d1.IPAddressEffective.ToString()));
                        }
                        break;
                    case "IPAddressStatic":
                        if (ascending)
                        {
                            deviceList.Sort((d1, d2) => d1.IPAddressStatic.ToString().CompareTo(d2.IPAddressStatic.ToString()));
                        }
                        else
                        {
                            deviceList.Sort((d1, d2) => d2.IPAddressStatic.ToString().CompareTo(d1.IPAddressStatic.ToString()));
                        }
                        break;
                    case "SubnetMask":
                        if (ascending)
                        {
                            // Null masks and gateways sort as empty strings, placed first when
                            // ascending.
                            deviceList.Sort((d1, d2) => string.Compare(d1.SubnetMask?.ToString() ?? string.Empty, d2.SubnetMask?.ToString() ?? string.Empty, StringComparison.Ordinal));
                        }
                        else
                        {
                            deviceList.Sort((d1, d2) => string.Compare(d2.SubnetMask?.ToString() ?? string.Empty, d1.SubnetMask?.ToString() ?? string.Empty, StringComparison.Ordinal));
                        }
                        break;
                    case "Gateway":
                        if (ascending)
                        {
                            deviceList.Sort((d1, d2) => string.Compare(d1.Gateway?.ToString() ?? string.Empty, d2.Gateway?.ToString() ?? string.Empty, StringComparison.Ordinal));
                        }
                        else
                        {
                            deviceList.Sort((d1, d2) => string.Compare(d2.Gateway?.ToString() ?? string.Empty, d1.Gateway?.ToString() ?? string.Empty, StringComparison.Ordinal));
                        }
                        break;
                }
            }
        }


        //Clean the device list
        public void ClearDeviceList()
        {
            if (deviceList != null)
                if (deviceList.Count > 0)
                {
                    //Remove all the content in the device list
                    lock (deviceList) deviceList.RemoveAll(x => x != null);
                    //Inform the manager that a change in the list has been done
                    if (DeviceListChangedEvent != null)
                        DeviceListChangedEvent(this, EventArgs.Empty);
                }

        }
        //Clean the ACSI device list
        public void ClearACSIDeviceList()
        {
            if (ACSIDeviceList != null)
                if (ACSIDeviceList.Count > 0)
                {
                    //Remove all the content in the device list
                    lock (ACSIDeviceList) ACSIDeviceList.RemoveAll(x => x != null);
                    //Inform the manager that a change in the list has been done
                    if (DeviceACSIListChangedEvent != null)
                        DeviceACSIListChangedEvent(this, EventArgs.Empty);
                }

        }
    }
}
