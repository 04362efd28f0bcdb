/*
 * Runs the main-thread job queue that the listen threads feed, looks up this machine's public and
 * LAN addresses, and publishes or removes the room listing on the lobby web service. Jobs enqueued
 * from any thread run in order on the next Update. Room creation and deletion first await the
 * public address lookup, then post form fields through IESend and learn the outcome through a
 * callback. Connection carries a listed room's public address, LAN address and port.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;

public struct Connection
{
    public IPAddress ip;
    public IPAddress lan;
    public int port;

    public Connection(IPAddress ip, IPAddress lan, int port)
    {
        this.ip = ip;
        this.lan = lan;
        this.port = port;
    }
}

public class NetworkManager : MonoBehaviour
{
    static NetworkManager Instance;
    const string GET_URL = "http://lobby.example/GetLobbyEntries.php";
    const string SET_URL = "http://lobby.example/SetLobbyEntries.php";
    public static IPEndPoint MyIP;


    protected ConcurrentQueue<Action> jobQueue;

    private void Awake()
    {
        if (!Instance)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }

        jobQueue = new ConcurrentQueue<Action>();

        StartCoroutine(NetworkManager.IEGetPublicIP((ctx) => 
        {
            MyIP = new IPEndPoint(ctx, 3000);
        } ));
    }

    private void Update()
    {
        // Drains everything queued so far each frame; AddJob and this loop both go through
        // Instance, so the NetworkManager must have woken before any listen thread starts.
        while (Instance.jobQueue.TryDequeue(out Action job))
        {
            job.Invoke();
        }
    }

    public static IEnumerator IEGetPublicIP(Action<IPAddress> ipRef)
    {
        UnityWebRequest myExtIPWWW = UnityWebRequest.Get("http://checkip.dyndns.org");
        yield return myExtIPWWW.SendWebRequest();
        string txt = myExtIPWWW.downloadHandler.text;
        txt = txt.Substring(txt.IndexOf(":") + 1);
        txt = txt.Substring(0, txt.IndexOf("<"));
        ipRef.Invoke(IPAddress.Parse(txt.Trim()));
    }

    public static IEnumerator IEDeleteRoom()
    {
        bool gotSent = false;

        // Starts from the LAN address as a fallback; the lookup's callback replaces it with the
        // public one.
        IPAddress myIp = GetLANIP();
        yield return Instance.StartCoroutine(IEGetPublicIP((ctx) =>
        {
            myIp = ctx;

        }));

        // Identifies the room by public address and port 3001, matching what IECreateRoom
        // published.
        var fields = new Dictionary<string, string> { { "ip", myIp.ToString() }, { "port", "3001" } };
        yield return Instance.StartCoroutine(IESend(fields, (ctx) => { gotSent = ctx; }));
        Debug.Log(gotSent ? "[Deleted Lobby]" : "[Delete lobby failed]");
        Lobby.RefreshLobbyList();

    }

    // Posts the room's values; the lobby service puts them into its own statements.
    public static IEnumerator IESend(Dictionary<string, string> fields, Action<bool> gotSent)
    {
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        foreach (var field in fields) formData.Add(new MultipartFormDataSection(field.Key, field.Value));

        UnityWebRequest uwr = UnityWebRequest.Post(SET_URL, formData);

        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
            Debug.Log("Returned NOTHING!");
            gotSent(false);
        }
        else
        {
            // Only an exact body of '1' counts as success; any other text, including an empty
            // body, reports false.
            if (uwr.downloadHandler.text == "1")
            {
                gotSent(true);
            }
            else
            {
                gotSent(false);
            }
        }
    }

    public static IEnumerator IECreateRoom(string roomName, Action onDone)
    {
        bool gotSent = false;

        IPAddress myIp = GetLANIP();
        yield return Instance.StartCoroutine(IEGetPublicIP((ctx) =>
        {
            myIp = ctx;

        }));

        // A null room name is sent as empty; port 3001 is the port Server.Init listens on.
        var fields = new Dictionary<string, string> { { "lobbyname", roomName ?? "" }, { "ip", myIp.ToString() }, { "lan", NetworkManager.GetLANIP().ToString() }, { "port", "3001" } };
        Debug.Log(string.Join(", ", fields));
        yield return Instance.StartCoroutine(IESend(fields, (ctx) => { gotSent = ctx; }));
        Debug.Log(gotSent ? "[Published Lobby]" : "[Lobby publish failed]");
        // onDone runs only after the listing is accepted, so no server is started for a room that
        // was not published.
        if (gotSent)
        {
            onDone.Invoke();
        }
    }

    public static IPAddress GetLANIP()
    {

        // Returns the first IPv4 address the host name resolves to, falling back to loopback when
        // there is none.
        foreach (var address in Dns.GetHostAddresses(Dns.GetHostName()))
        {
            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
                return address;
            }
        }
        return IPAddress.Parse("127.0.0.1");
    }

    public static void AddJob(Action job)
    {
        Instance.jobQueue.Enqueue(job);
    }
}
