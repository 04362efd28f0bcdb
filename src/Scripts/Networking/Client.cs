/*
 * Joins a hosted room over UDP and keeps the lobby view in step with the server's messages. Init
 * opens the listening socket on port 3000, then a coroutine picks the server endpoint and sends a
 * connect request. Datagrams received on the listen thread come back on the main thread through
 * ReadMessage, which adds or removes players in Lobby.LobbyRoom. Close is static and acts on the
 * Client stored in Instance, sending a disconnect before shutting the socket.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class Client : NetworkHandler
{
    static Client Instance;
    IPEndPoint server;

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
    }

    public void Init(Connection connection)
    {
        // The socket must exist before the connect request goes out, because SendToServer sends
        // through it and the server answers to the endpoint the request came from.
        StartListeningThread(3000);
        ConnectToServer(connection);
    }

    protected override void ReadMessage(byte[] data, IPEndPoint sender)
    {
        NetworkReader reader = new NetworkReader(data);

        // A datagram may hold several messages back to back; each starts with an int32 message id,
        // and the loop runs until every byte is consumed.
        while (reader.Length > 0)
        {
            int id = reader.ReadInt32();
            switch (id)
            {
                case 0: //DISCONNECT
                    Lobby.LobbyRoom.RemovePlayer(reader.ReadInt32());
                    break;
                case 1: //Another client connected
                    Debug.Log("[CLIENT] Player Connected");
                    // Layout from WriteDatagram_ServerConnectionMessage: id 1, the player's int32
                    // id, then a length-prefixed name; the host itself arrives with id 100.
                    int otherID = reader.ReadInt32();
                    Player player = new Player(reader.ReadString(), otherID);
                    players.Add(otherID, player);
                    Lobby.LobbyRoom.AddPlayer(player);
                    break;
            }
        }
    }

    void ConnectToServer(Connection connection)
    {
        StartCoroutine(IEConnectToServer(connection));
    }

    System.Collections.IEnumerator IEConnectToServer(Connection connection)
    {
        NetworkWriter writer = new NetworkWriter();
        IPAddress myPublicIP = NetworkManager.GetLANIP();
        yield return StartCoroutine(NetworkManager.IEGetPublicIP((ctx) => { myPublicIP = ctx; }));
        if (connection.ip.ToString().Equals(myPublicIP.ToString()))
        {
            server = new IPEndPoint(connection.lan, 3001);
            Debug.Log("Connecting to a LAN server: " + connection.lan);
        }
        else
        {
            server = new IPEndPoint(connection.ip, connection.port);
            Debug.Log("Connecting to an internet server");
        }
        // Same bytes as WriteDatagram_ClientConnectionMessage: id 1, then the length-prefixed
        // name.
        writer.Write(1);
        writer.Write(Lobby.GetPlayerName());
        SendToServer(writer.AsArray());
        Debug.Log("[CLIENT] Sent message to connect to server: " + server);
    }

    public static void Close()
    {
        NetworkWriter writer = new NetworkWriter();
        writer.WriteDatagram_ClientDisconnect();
        
        Instance.SendToServer(writer.AsArray());
        Instance.CloseListenThread();
        Destroy(Instance.gameObject);
    }

    void SendToServer(byte[] data)
    {
        SendMessage(data, server);
    }

    Dictionary<int, Player> players = new Dictionary<int, Player>();  
}
