/*
 * Builds a datagram by appending bytes to a list in the layout NetworkReader expects, and defines
 * the message layouts the client and server exchange. Each message begins with an int32 id: 1 for
 * connect, 0 for disconnect.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

public class NetworkWriter
{
    private List<byte> data;

    public NetworkWriter()
    {
        data = new List<byte>();
    }

    public void Clear()
    {
        data.Clear();
    }

    #region WRITING
    public void Write(int data)
    {
        this.data.AddRange(BitConverter.GetBytes(data));
    }


    public void Write(float data)
    {
        this.data.AddRange(BitConverter.GetBytes(data));
    }

    public void Write(char data)
    {
        // BitConverter gives a char two bytes.
        this.data.AddRange(BitConverter.GetBytes(data));
    }

    public void Write(string data)
    {

        // For "hi" this appends the int32 2 and then two bytes, six bytes in all.
        byte[] stringData = Encoding.UTF8.GetBytes(data);
        Write(stringData.Length);
        this.data.AddRange(stringData);



    }

    public void Write(Vector3 data)
    {
        Write(data.x);
        Write(data.y);
        Write(data.z);
    }

    public byte[] AsArray()
    {
        return data.ToArray();
    }
    #endregion

    public void WriteDatagram_ServerConnectionMessage(int id, string name)
    {
        Write(1);
        Write(id);
        Write(name);
    }

    public void WriteDatagram_ClientConnectionMessage(string name)
    {
        Write(1);
        Write(name);
    }

    public void WriteDatagram_ClientDisconnect()
    {
        Write(0);
    }

    public void WriteDatagram_ServerDisconnect(int id)
    {
        Write(0);
        Write(id);
    }
    /// <summary>
    /// A disconnect for id 100, the id the server announces for the host, so clients remove the
    /// host's row.
    /// </summary>
    public void WriteDatagram_ServerDisconnect()
    {
        Write(0);
        Write(100);
    }
}
