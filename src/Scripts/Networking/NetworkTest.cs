/*
 * A standalone UDP chat test driven by UI fields. StartListening binds the port typed in
 * myPortInput and starts a background receive loop; SendMessage sends the typed text to the typed
 * address and port; received text is printed on the message board. Receiving happens off the main
 * thread, so printing goes through a job queue drained in Update. On start it also looks up and
 * logs the public address.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine.Networking;
using System.Threading;
using UnityEngine;
using TMPro;
using System.Net.Http;
using UnityEngine.UI;

public class NetworkTest : MonoBehaviour
{
    public InputField ipInput, portInput, messageInput, myPortInput;
    public TextMeshProUGUI messageBoard;
    byte[] data = new byte[1024];

    ConcurrentQueue<Action> JobQueue = new ConcurrentQueue<Action>();
    bool isConnected;
    UdpClient socket;
    Thread listenThread;


    private void Start()
    {
        StartCoroutine(GetPublicIP());
    }


    private void Update()
    {
        while (JobQueue.TryDequeue(out Action job))
        {
            job.Invoke();
        }
    }

    public void StartListening()
    {
        //connect                   configurate port here
        socket = new UdpClient(int.Parse(myPortInput.text));
        listenThread = new Thread(() => ThreadMethod());
        listenThread.Start();
    }

    public void ThreadMethod()
    {
        isConnected = true;
        Thread.CurrentThread.IsBackground = true;
        while (isConnected)
        {

            //listen
            IPEndPoint iPEndPoint = new IPEndPoint(IPAddress.Any, 0);
            byte[] receivedBytes = socket.Receive(ref iPEndPoint);
            Debug.Log(iPEndPoint);
            ReadMessage(receivedBytes);
        }
    }

    private void OnApplicationQuit()
    {
        socket.Close();
        listenThread.Abort();
    }

    private void ReadMessage(byte[] data)
    {
        NetworkReader reader = new NetworkReader(data);
        // The string is read inside the queued job, so both the read and the text update run on
        // the main thread.
        AddJob(() => PrintMessage(reader.ReadString()));

    }

    public void SendMessage()
    {
        NetworkWriter writer = new NetworkWriter();
        writer.Write(messageInput.text);
        messageInput.text = "";
        // The array holds a four-byte length prefix plus the text, so it passes the length check
        // even for an empty message.
        byte[] array = writer.AsArray();
        if (array.Length > 1)
        {
            IPAddress ip = IPAddress.Parse(ipInput.text);
            int port = int.Parse(portInput.text);

            socket.Send(array, array.Length, new IPEndPoint(ip, port));
        }

    }

    IEnumerator GetPublicIP()
    {
        UnityWebRequest myExtIPWWW = UnityWebRequest.Get("http://checkip.dyndns.org");
        yield return myExtIPWWW.SendWebRequest();
        string txt = myExtIPWWW.downloadHandler.text;
        Debug.Log(txt);
        // Same parsing as NetworkManager.IEGetPublicIP; the results are only logged.
        txt = txt.Substring(txt.IndexOf(":") + 1);
        txt = txt.Substring(0, txt.IndexOf("<"));
        Debug.Log(txt);
        Debug.Log(IPAddress.Parse(txt.Trim()));


    }

    void AddJob(Action job)
    {
        JobQueue.Enqueue(job);
    }

    void PrintMessage(string message)
    {
        // The newest message goes on top of the board.
        messageBoard.text = "[] " + message + "\n" + messageBoard.text;
    }
}
