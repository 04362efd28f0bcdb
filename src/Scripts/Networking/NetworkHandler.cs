/*
 * Shared UDP plumbing for Client and Server: one socket, a background thread that blocks on
 * Receive, and a hand-off of each datagram to the main thread through NetworkManager.AddJob, where
 * the subclass's ReadMessage runs. NetworkHandler.Instance holds the first handler that woke, and
 * IsServer inspects it.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class NetworkHandler : MonoBehaviour
{
    public static NetworkHandler Instance;
    /// <summary>
    /// True when the stored handler is a Server; Instance must be set, or GetType is called on null
    /// and throws.
    /// </summary>
    public static bool IsServer
    {
        get
        {
            return Instance.GetType() == typeof(Server);
        }
    }
    protected byte[] data = new byte[1024];
    protected bool isConnected;
    protected UdpClient socket;
    private Thread listenThread;


    protected virtual void Awake()
    {
        if (!Instance)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void Update()
    {

    }

    protected void StartListeningThread(int port)
    {
        socket = new UdpClient(port);
        listenThread = new Thread(() => ThreadMethod());
        listenThread.Start();
    }

    void ThreadMethod()
    {
        Debug.Log("STARTED THREAD");
        isConnected = true;
        Thread.CurrentThread.IsBackground = true;
        // isConnected is only checked after Receive returns, so clearing it alone does not end a
        // wait that is already blocked.
        while (isConnected)
        {
            // Declared inside the loop so each queued job captures its own bytes and sender rather
            // than those of the next datagram.
            IPEndPoint iPEndPoint = new IPEndPoint(IPAddress.Any, 0);
            byte[] receivedBytes = socket.Receive(ref iPEndPoint);
            Debug.Log(iPEndPoint);
            NetworkManager.AddJob(() => ReadMessage(receivedBytes, iPEndPoint));

        }
    }

    protected virtual void OnApplicationQuit()
    {
        CloseListenThread();
    }

    protected void SendMessage(byte[] data, IPEndPoint iPEndPoint)
    {
        // Buffers of zero or one byte are dropped; every message built by NetworkWriter has at
        // least four.
        if (data.Length > 1)
        {
            socket.Send(data, data.Length, iPEndPoint);
        }
    }

    protected virtual void ReadMessage(byte[] data, IPEndPoint sender)
    {
        Debug.Log("[ERROR] Handler read the message instead.");
    }

    protected void CloseListenThread()
    {
        isConnected = false;
        if (socket != null)
            socket.Close();
        if (listenThread != null)
            listenThread.Abort();
    }
}
