/*
 * Hosts a room: listens on UDP port 3001, registers each connecting endpoint as a Player with a
 * fresh id, and relays joins and leaves to the other clients and the local lobby view. Received
 * datagrams reach ReadMessage on the main thread via NetworkHandler. Close removes the web listing
 * first, then tells clients the host left, then shuts the socket and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class Server : NetworkHandler
{
    static Server Instance;
    /// <summary>
    /// Registered clients keyed by the endpoint their datagrams come from, which is also where
    /// replies go.
    /// </summary>
    Dictionary<IPEndPoint, Player> clients;

    protected override void Awake()
    {
        base.Awake();

        if (!Instance)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }

        clients = new Dictionary<IPEndPoint, Player>();
    }

    public void Init()
    {
        StartListeningThread(3001);
    }

    protected override void ReadMessage(byte[] data, IPEndPoint sender)
    {

        NetworkReader reader = new NetworkReader(data);
        Debug.Log("[MESSAGE] Lenght: " + data.Length);
        while (reader.Length > 0)
        {
            int id = reader.ReadInt32();
            switch (id)
            {
                case 0: //DISCONNECT
                    Debug.Log("[Client Disconnected]");
                    // The sender must be registered, since the indexer throws for an unknown
                    // endpoint; its id is read before removal so it can be broadcast.
                    Lobby.LobbyRoom.RemovePlayer(clients[sender].id);
                    NetworkWriter writer = new NetworkWriter();
                    writer.WriteDatagram_ServerDisconnect(clients[sender].id);
                    clients.Remove(sender);
                    // Sent after removal, so the leaving client is not messaged.
                    SendToAll(writer.AsArray());
                    break;
                case 1: //CONNECT
                    Debug.Log("[Client Connected]");
                    HandleClientConnection(ref reader, sender);
                    break;
            }
        }
    }

    void HandleClientConnection(ref NetworkReader reader, IPEndPoint sender)
    {
        // A repeated connect from a known endpoint is ignored.
        if (clients.ContainsKey(sender))
            return;
        NetworkWriter writer = new NetworkWriter();

        // GetFreeID runs before the Add, so the new player is not counted against itself.
        Player cplayer = new Player(reader.ReadString(), GetFreeID());
        clients.Add(sender, cplayer);
        foreach (IPEndPoint ep in clients.Keys)
        {
            // IPEndPoint does not overload !=, so this compares references; it works because the
            // stored key is this same sender object.
            if (ep != sender)
            {
                writer.Clear();
                writer.WriteDatagram_ServerConnectionMessage(clients[ep].id, clients[ep].name);
                SendMessage(writer.AsArray(), sender);
            }
        }

        writer.Clear();
        // The host announces itself with id 100, below any id GetFreeID hands out.
        writer.WriteDatagram_ServerConnectionMessage(100, Lobby.GetPlayerName());
        SendMessage(writer.AsArray(), sender);

        writer.Clear();
        writer.WriteDatagram_ServerConnectionMessage(cplayer.id, cplayer.name);
        // Everyone except the new client learns of the join.
        SendToAll(writer.AsArray(), sender);

        Lobby.LobbyRoom.AddPlayer(cplayer);
        Debug.Log("Sending connection confirmation");
    }

    int GetFreeID()
    {
        // Returns the smallest id from 101 upward not held by a client; with 101 and 102 taken it
        // returns 103, and an id freed by a client that left is reused.
        int id = 101;
        bool taken = false;
        do
        {
            taken = false;
            foreach (IPEndPoint ep in clients.Keys)
            {
                if (clients[ep].id == id)
                {
                    taken = true;
                }
            }
            if (taken)
            {
                id++;
            }

        }
        while (taken == true);
        return id;
    }

    protected override void OnApplicationQuit()
    {
        base.OnApplicationQuit();
    }

    public static void Close()
    {
        Instance.StartCoroutine(Instance.IEShutDownServer());
        
    }

    IEnumerator IEShutDownServer()
    {
        // The listing is removed before clients are told, so new joiners stop seeing the room.
        yield return StartCoroutine(NetworkManager.IEDeleteRoom());

        NetworkWriter writer = new NetworkWriter();
        writer.WriteDatagram_ServerDisconnect();
        
        
        Instance.SendToAll(writer.AsArray());
        // Waits one frame before closing the socket.
        yield return null;
        CloseListenThread();
        Destroy(this.gameObject);
    }

    void SendToAll(byte[] data, IPEndPoint exception)
    {

        foreach (IPEndPoint ep in clients.Keys)
        {
            if (ep != exception)
            {
                SendMessage(data, ep);
            }
        }
    }

    void SendToAll(byte[] data)
    {
        foreach (IPEndPoint ep in clients.Keys)
        {
            SendMessage(data, ep);
        }
    }
}
