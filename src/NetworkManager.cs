/*
 * Hosts or joins a networked session, either through Unity's legacy MasterServer or, while
 * adHocNetworkingEnabled is true, through a native ad-hoc matching plug-in. Start registers the
 * static plug-in callback. The Start Server and Refresh Hosts buttons in OnGUI launch the
 * StartServer and StartClient coroutines; each calls the plug-in's init, waits until the callback
 * sets adhocCallbackCompleted, then creates and starts a matching session whose handle goes into
 * id. Update pumps the plug-in every frame, handles its queued messages, and during a refresh
 * window fills the host or server list that OnGUI draws as join buttons. Unity's connect and
 * server-init callbacks then spawn the player prefab over the network.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;

public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// Game type key for both MasterServer.RegisterHost and RequestHostList, so servers and clients
    /// must use the same string to find each other.
    /// </summary>
    private string gameName = "MudGrape";
    /// <summary>
    /// Handle of the current matching session from PrxAdhocMatchingCreate. Update sets it back to
    /// -1 after stopping and deleting a client's session.
    /// </summary>
    int id = -1;
    /// <summary>
    /// Shared by the matching session, Network.InitializeServer and Network.Connect, so both peers
    /// must agree on it.
    /// </summary>
    int adhocPort = 25001;

    public GameObject playerPrefab;
    public Transform spawnObject;

    private bool refreshing;
    private float btnX;
    private float btnY;
    private float btnW;
    private float btnH;
    private bool startingServer = false;
    private bool startingHost = false;
    /// <summary>
    /// Static because the plug-in callback writes it. It starts true, so the first Start Server or
    /// Refresh goes through ad-hoc init; if the callback turns it off, the MasterServer path is
    /// used from then on.
    /// </summary>
    private static bool adHocNetworkingEnabled = true;
    /// <summary>
    /// The coroutines set this to false before PrxAdhocInit and then poll it once per frame until
    /// the callback sets it true.
    /// </summary>
    private static bool adhocCallbackCompleted = false;
    private HostData[] hostData;
    /// <summary>
    /// Filled from PrxGetAdhocServers with up to 16 addresses. OnGUI draws a button only for
    /// nonzero entries.
    /// </summary>
    private int[] AdhocServers;
    private bool clientStarted = false;
    /// <summary>
    /// Set once StartServer has begun an ad-hoc server session. Update then ignores the connect
    /// event, and the first button reads Stop Server.
    /// </summary>
    private bool inServerMode = false;

    private string messages;
    /// <summary>
    /// Seconds left in the current refresh window. The Refresh button sets it to 10, and Update
    /// counts it down.
    /// </summary>
    private float refreshTime = 0.0f;

    [DllImport ("adhoc")]
    private static extern bool PrxAdhocInit();

    [DllImport ("adhoc")]
    private static extern bool PrxAdhocUpdate();

    [DllImport ("adhoc")]
    private static extern int PrxAdhocMatchingInit();

    [DllImport ("adhoc")]
    private static extern int PrxAdhocMatchingCreate( int mode, int maxnum, int port, int rxbuflen,
                                                     int helloInterval, int keepAliveInterval, int initCount, int rexmtInterval);
    [DllImport ("adhoc")]
    private static extern int PrxAdhocMatchingStart(int id, int threadPriority, int threadStackSize, int threadCpuAffinityMask);

    [DllImport ("adhoc")]
    private static extern int PrxAdhocMatchingStop(int id);

    [DllImport ("adhoc")]
    private static extern int PrxAdhocMatchingDelete(int id);

    [DllImport ("adhoc")]
    private static extern int PrxGetAdhocServers(out int[] servers, int maxservers);

    [DllImport ("adhoc")]
    private static extern int PrxAdhocMatchingSelectTarget(int id, int AdhocServerIP, int optdatasize, byte[] optdata);

    [DllImport ("adhoc")]
    private static extern int PrxAdhocMatchingCancelTarget(int id, int AdhocServerIP, int optdatasize, byte[] optdata);

    [DllImport ("adhoc")]
    private static extern int PrxAdhocMatchingSendData(int id, int AdhocServerIP, int datasize, byte[] data);

    [DllImport ("adhoc")]
    private static extern int PrxAdhocMatchingAbortSendData(int id, int AdhocServerIP);
    

    // Plugin messaging functions.
    [DllImport ("adhoc")]
    private static extern bool PrxHasMessage();

    [DllImport ("adhoc")]
    private static extern bool PrxGetFirstMessage(out PluginMessage msg);

    [DllImport ("adhoc")]
    private static extern bool PrxRemoveFirstMessage();


    // setup registering of a callback so that the unity client knows when the adhoc handling is done.
    private delegate int adhocEventCallbackType(int eventtype, int ipaddr, int optlen, IntPtr optdata);

    [DllImport ("adhoc")]
    private static extern void RegisterAdhocEventCallback(adhocEventCallbackType callback);

    // Kept in a field so the delegate the plug-in holds is not collected.
    private static adhocEventCallbackType adhocEventCallback = AdHocPluginEventCallback;

    /// <summary>
    /// Runs when the native plug-in calls in, so it is static and carries the AOT attribute needed
    /// for reverse P/Invoke. It only changes the two static flags that the waiting coroutines poll,
    /// and returns 0 for every event.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(adhocEventCallbackType))]
    private static int AdHocPluginEventCallback(int eventtype, int ipaddr, int optlen, IntPtr optdata){

        if (eventtype == 0){ // eventtype 0 is when adhoc mode is enabled. ipaddr 0 is for success.
            int adhocState = ipaddr;
            if (adhocState == 0){
                Console.WriteLine("adhoc plugin reports adhoc mode is enabled!");
                adHocNetworkingEnabled = true;
            } else {
                Console.WriteLine("adhoc plugin reports adhoc mode is NOT enabled!");
                adHocNetworkingEnabled = false;
            }

            // Set for both outcomes, so a waiting coroutine resumes even when enabling ad-hoc mode
            // failed.
            adhocCallbackCompleted = true;

        } else {
            Console.WriteLine("Adhoc matching making callback");
        }

        return 0;
    }

    void Start()
    {
        Console.WriteLine("network manager start called");
        // Must run before any PrxAdhocInit call, since both init coroutines wait for this callback
        // to report back.
        RegisterAdhocEventCallback(adhocEventCallback);

        // create gui buttons
        btnX = Screen.width * 0.05f;
        btnY = Screen.width * 0.05f;
        btnW = Screen.width * 0.2f;
        btnH = Screen.width * 0.1f;
        // An empty array makes OnGUI's foreach draw no host buttons before the first refresh.
        hostData = new HostData[0]; // no servers to join
        // The size 16 matches the maxservers value that Update passes to PrxGetAdhocServers.
        AdhocServers = new int[16];
    }

    private IEnumerator StartServer()
    {
        // Hides the Start and Refresh buttons while this runs. It is cleared again only when
        // InitializeServer fails on the MasterServer path.
        startingServer = true;

        // The callback may switch ad-hoc mode off during this wait, which changes which branch
        // runs below.
        if (adHocNetworkingEnabled) {
            adhocCallbackCompleted = false;
            Console.WriteLine("starting adhoc init");
            PrxAdhocInit();
            while(!adhocCallbackCompleted){
                yield return null;
            }
        }

        Console.WriteLine("adhoc init completed");

        // Allows up to 32 connections without NAT. The Unity server is created on both paths, but
        // the error is only checked on the MasterServer path.
        NetworkConnectionError createError = Network.InitializeServer(32, adhocPort, false);
        if (!adHocNetworkingEnabled){
            if (createError == NetworkConnectionError.NoError){
                MasterServer.RegisterHost(gameName, "Tutorial Game Name", "Testing");
            } else {
                print(createError);
                startingServer = false;
            }
        } else {
            inServerMode = true;

            // On the ad-hoc path the server also announces itself through a matching session on
            // the same port, created with mode 0x01 (StartClient uses 0x02) and a keep-alive of
            // 5000000.
            PrxAdhocMatchingInit();

            int mode = 0x01;
            int maxnum = 16;
            int rxbuflen = 20000;
            int helloInterval = 32768;
            int keepAliveInterval = 5000000;
            int initCount = 1000000;
            int rexmtInterval = 0;

            int timeout = 1000000;

            // Stored in id so that Update and OnGUI can target this session for SelectTarget, Stop
            // and Delete.
            id = PrxAdhocMatchingCreate(mode, maxnum, adhocPort, rxbuflen, helloInterval, keepAliveInterval, initCount, rexmtInterval);

            int istatus = 0x10000100;
            int threadStackSize = 16384;
            int threadCpuAffinityMask = 0;

            // istatus is passed where the import names the parameter threadPriority.
            PrxAdhocMatchingStart(id, istatus, threadStackSize, threadCpuAffinityMask);

        }
    }


    /// <summary>
    /// Does nothing while ad-hoc mode is off. Otherwise it runs the same init-and-wait as
    /// StartServer and starts a mode 0x02 matching session, whose messages Update handles.
    /// </summary>
    IEnumerator StartClient()
    {
        if (!adHocNetworkingEnabled)
            yield break;

        // Stops the Refresh button from starting a second matching session, also while this one
        // waits for the init callback.
        clientStarted = true;
        // Reset before init so that a completion flag left over from an earlier init does not skip
        // the wait.
        adhocCallbackCompleted = false;
        Console.WriteLine("starting adhoc init");
        PrxAdhocInit();
        while(!adhocCallbackCompleted){
            yield return null;
        }


        Console.WriteLine("adhoc init completed");

        {
            PrxAdhocMatchingInit();

            int mode = 0x02;
            int maxnum = 16;
            int rxbuflen = 20000;
            int helloInterval = 32768;
            int keepAliveInterval = 1000000;
            int initCount = 1000000;
            int rexmtInterval = 0;

            int timeout = 1000000;

            id = PrxAdhocMatchingCreate(mode, maxnum, adhocPort, rxbuflen, helloInterval, keepAliveInterval, initCount, rexmtInterval);

            int istatus = 0x10000100;
            int threadStackSize = 16384;
            int threadCpuAffinityMask = 0;

            PrxAdhocMatchingStart(id, istatus, threadStackSize, threadCpuAffinityMask);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Called every frame before the message queue is read, whether or not a session exists.
        PrxAdhocUpdate();

        // Each pass reads the oldest message, acts on it, and then removes it. Messages are
        // therefore handled in arrival order, and the loop ends once the queue is empty.
        while(PrxHasMessage()){
            PluginMessage nMsg;
            PrxGetFirstMessage(out nMsg);

            Console.WriteLine("adhoc message ... event:"+nMsg.eventdata);
            // Turns the plug-in's int address into an IPAddress so Network.Connect gets a dotted
            // string.
            System.Net.IPAddress ip = new System.Net.IPAddress(nMsg.message_ipaddr);
            switch(nMsg.eventdata){
                // Event 0x02: the sender is selected as this session's target.
                case 0x02:
                    PrxAdhocMatchingSelectTarget(id, nMsg.message_ipaddr, 0, null);
                break;
                // Event 0x07 on a client only: Unity networking connects to the sender on
                // adhocPort, and the matching session is then stopped and deleted.
                case 0x07:
                    if (!inServerMode){
                        Network.Connect(ip.ToString(), adhocPort);

                        PrxAdhocMatchingStop(id);
                        PrxAdhocMatchingDelete(id);

                        id = -1;
                    }
                break;
            }

            PrxRemoveFirstMessage();
        }

        // The window ends either on timeout or as soon as a list has been taken.
        if (refreshing)
        {
            refreshTime -= Time.deltaTime;
            if (refreshTime <= 0)
            {
                refreshing = false;
            }
            else if (!adHocNetworkingEnabled)
            {
                // MasterServer path: polling continues each frame until at least one host appears
                // or the ten seconds run out.
                if (MasterServer.PollHostList().Length > 0)
                {
                    hostData = MasterServer.PollHostList();
                    refreshing = false;
                    Console.WriteLine("Found " + MasterServer.PollHostList().Length + " Games");
                }
            } else {
                // Ad-hoc path: the list is read once, on the first frame of the window, so it
                // holds only what the plug-in has found by then.
                PrxGetAdhocServers(out AdhocServers, 16);
                refreshing = false;
                Console.WriteLine("adhoc servers array length: "+AdhocServers.Length);
                for (int i = 0; i < AdhocServers.Length;i++){
                    Console.WriteLine("{0} {1}",i,AdhocServers[i]);
                }
                Console.WriteLine("Found " + AdhocServers.Length + " Games");
            }
        }

    }

    /// <summary>
    /// Spawns in network group 0 at spawnObject's position. It is called on the server after init
    /// and on each client after connecting, so every peer creates its own player.
    /// </summary>
    void SpawnPlayer()
    {
        Network.Instantiate(playerPrefab, spawnObject.position, Quaternion.identity, 0);
    }

    void OnConnectedToServer()
    {
        SpawnPlayer();
    }

    void OnServerInitialized(NetworkPlayer player)
    {
        Debug.Log("Server Initialized: " + player.ipAddress+":"+player.port+", "+Network.peerType);
        SpawnPlayer();

    }

    void OnMasterServerEvent(MasterServerEvent mse)
    {
        if (mse == MasterServerEvent.RegistrationSucceeded)
        {
            print("Registered Server");
        }
    }

    /// <summary>
    /// Connection-count suffix for the status line. It changes only while this peer is the server,
    /// and otherwise keeps its last value.
    /// </summary>
    string serversMessage = "";

    void OnGUI()
    {
        if (Network.isServer){
            serversMessage = " Connections:"+Network.connections.Length;
        }

        if (!adHocNetworkingEnabled){
            GUI.TextArea(new Rect(100, 100, 300, 25), Application.platform+" Servers:"+MasterServer.PollHostList().Length+serversMessage);
        } else {
            GUI.TextArea(new Rect(100, 100, 300, 25), Application.platform+" Adhoc servers:"+MasterServer.PollHostList().Length+serversMessage);
        }
        // Buttons and lists are drawn only while this peer is neither client nor server.
        if (!Network.isClient && !Network.isServer)
        {
            if (refreshing)
            {
                // Convert.ToInt32 rounds to the nearest whole number, so 9.6 seconds left displays
                // as 10.
                int time = Convert.ToInt32(refreshTime);
                GUI.TextArea(new Rect(0, 26, 300, 25), " Refreshing... " + time);
            }

            // Hiding both buttons while a server is starting or a refresh is running stops the
            // same coroutine from being launched twice.
            if (!startingServer && !refreshing)
            {
                var titleStr = inServerMode ? "Stop Server" : "Start Server";
                if (GUI.Button(new Rect(btnX, btnY, btnW, btnH), titleStr))
                {
                    if (inServerMode){
                        print("todo: stop the server");
                    } else {
                        print("Starting Server");
                        StartCoroutine(StartServer());
                    }
                }

                // Placed 1.2 button heights below the first: 48 + 1.2 × 96 = 163.2 on a 960-wide
                // screen.
                if (GUI.Button(new Rect(btnX, btnY + (1.2f * btnH * 1), btnW, btnH), "Refresh Hosts"))
                {
                    print("Refreshing");
                    if (!adHocNetworkingEnabled)
                    {
                        MasterServer.RequestHostList(gameName);
                    } else {

                        // clientStarted keeps repeated refreshes from creating a second matching
                        // session.
                        if (!clientStarted)
                            StartCoroutine(StartClient());
                    }
                    refreshing = true;
                    refreshTime = 10.0f;
                }
            }

            if (!adHocNetworkingEnabled)
            {
                int i = 0;
                foreach (HostData element in hostData)
                {
                    // Host buttons sit right of the main buttons at x = 2·btnX + btnW, each three
                    // widths wide and half height, stacked one btnH apart.
                    if (GUI.Button(new Rect(btnX * 2F + btnW, btnY * 1.2f + (btnH * i), btnW * 3, btnH * .5f), element.gameName))
                    {
                        Network.Connect(element);
                    }
                    i++;
                }
            } else {
                // ii counts only drawn entries, so buttons stack without gaps where slots are
                // zero.
                int ii = 0;
                for (int i = 0; i < AdhocServers.Length; i++)
                {
                    if (AdhocServers[i] != 0){
                        var ip = new System.Net.IPAddress(AdhocServers[i]);

                        if (GUI.Button(new Rect(btnX * 2F + btnW, btnY * 1.2f + (btnH * ii), btnW * 3, btnH * .5f), ip.ToString()))
                        {
                            // Asks the plug-in to match with this server using the current session
                            // id. The Unity connection itself happens in Update when event 0x07
                            // arrives.
                            PrxAdhocMatchingSelectTarget(id, AdhocServers[i], 0, null);
                            Console.WriteLine("{0} {1}",i,AdhocServers[i]);
                        }
                        ii++;
                    }

                }
            }
        }
    }
    
}
