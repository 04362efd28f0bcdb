/*
 * Checks that NetworkReader reads back, in order and with nothing left over, the values and
 * datagrams NetworkWriter wrote, and that MovementDatagram.Unpack restores a position Pack stored
 * from another object. Each test inherits SceneTest, so the lobby table is cleared before and
 * after it.
 */
using UnityEngine;
using Xunit;

// The scripts hold static singletons and fixed UDP ports: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WireFormatTests : SceneTest
{
    [Fact]
    public void ReaderReadsBackWhatWriterWrote()
    {
        var writer = new NetworkWriter();
        writer.Write(42);
        writer.Write(1.5f);
        // Non-ASCII text checks that multi-byte characters survive the string round trip.
        writer.Write("Grüße");
        writer.Write(new Vector3(1, -2, 3.25f));
        writer.WriteDatagram_ServerConnectionMessage(101, "Ann");
        writer.WriteDatagram_ClientConnectionMessage("Bob");
        writer.WriteDatagram_ClientDisconnect();
        writer.WriteDatagram_ServerDisconnect(102);
        writer.WriteDatagram_ServerDisconnect();

        var reader = new NetworkReader(writer.AsArray());
        Assert.Equal(42, reader.ReadInt32());
        Assert.Equal(1.5f, reader.ReadFloat());
        Assert.Equal("Grüße", reader.ReadString());
        Assert.Equal(new Vector3(1, -2, 3.25f), reader.ReadVector3());
        // The connection message reads back as a leading 1, then the id and name.
        Assert.Equal(new object[] { 1, 101, "Ann" }, new object[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadString() });
        Assert.Equal(new object[] { 1, "Bob" }, new object[] { reader.ReadInt32(), reader.ReadString() });
        // The three disconnect calls together read back as these five ints, in this order.
        Assert.Equal(new[] { 0, 0, 102, 0, 100 }, new[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32() });
        // Zero left means every written byte was consumed.
        Assert.Equal(0, reader.Length);
    }

    [Fact]
    public void MovementDatagramSetsThePackedPositionOnTheReceivingObject()
    {
        NetworkObject sent = new GameObject("Sent").AddComponent<NetworkObject>();
        NetworkObject received = new GameObject("Received").AddComponent<NetworkObject>();
        sent.transform.position = new Vector3(4, 5.5f, -6);
        var writer = new NetworkWriter();
        MovementDatagram.Pack(sent, writer);
        // Unpacking into a separate object shows the position travels in the bytes.
        MovementDatagram.Unpack(received, new NetworkReader(writer.AsArray()));
        Assert.Equal(new Vector3(4, 5.5f, -6), received.transform.position);
    }
}
