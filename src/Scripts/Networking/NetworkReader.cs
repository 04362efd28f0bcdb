/*
 * Reads values back off a received datagram in the order NetworkWriter wrote them, consuming bytes
 * from a queue. Ints and floats take four bytes each through BitConverter, a string is an int32
 * byte count followed by that many UTF-8 bytes, and a Vector3 is three floats.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

public class NetworkReader
{
    private Queue<byte> data;
    public int Length { get { return data.Count; } }
    public byte[] Data => data.ToArray();

    public NetworkReader(byte[] data)
    {
        this.data = new Queue<byte>(data);
    }

    public int ReadInt32()
    {
        return BitConverter.ToInt32(Dequeue(4), 0);
    }

    public float ReadFloat()
    {
        return BitConverter.ToSingle(Dequeue(4), 0);
    }

    public Vector3 ReadVector3()
    {
        // C# evaluates arguments left to right, so x, y and z come off in the order Write(Vector3)
        // put them on.
        return new Vector3(ReadFloat(), ReadFloat(), ReadFloat());
    }

    public string ReadString()
    {
        int length = ReadInt32();
        return Encoding.UTF8.GetString(Dequeue(length));
    }

    byte[] Dequeue(int range)
    {
        byte[] results = new byte[range];
        for (int i = 0; i < range; i++)
        {
            // When bytes run out, the rest of the result stays zero and the caller decodes what it
            // has.
            if (data.Count < 1)
            {
                Debug.Log("Out of bytes!");
                break;
            }
            results[i] = data.Dequeue();
        }
        return results;
    }
}
