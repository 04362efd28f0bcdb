using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MySqlConnector;
using UnityEngine;
using Xunit;

// Loads the example's scenes; the lobby service stand-in must be up (stubs/start-services.sh).
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        // Each test starts from an empty HorrorLobby table; Dispose clears it again after the
        // engine quits.
        Sql("DELETE FROM HorrorLobby");
    }

    protected static string Screen
    {
        get { return Engine.Screen(); }
    }

    // Runs the frames until done, at most for the given seconds.
    protected static bool Until(Func<bool> done, double seconds = 10)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // done is checked before any frame runs, so a condition that already holds returns true
        // without stepping.
        while (!done())
        {
            // The limit is checked only between frames, so one slow Step can run past it.
            if (watch.Elapsed.TotalSeconds > seconds)
                return false;
            Engine.Step();
            Thread.Sleep(10);
        }
        return true;
    }

    // Runs a statement on the lobby database itself.
    protected static void Sql(string sql)
    {
        using (var connection = new MySqlConnection("Server=127.0.0.1;User ID=lobby;Password=lobby;Database=horror"))
        {
            connection.Open();
            new MySqlCommand(sql, connection).ExecuteNonQuery();
        }
    }

    // Sends a datagram of ints and strings, as NetworkWriter writes them.
    protected static void Send(UdpClient socket, IPEndPoint to, params object[] values)
    {
        var writer = new NetworkWriter();
        foreach (object value in values)
        {
            // Any value that is not a string is unboxed as int; a boxed long or float throws
            // InvalidCastException.
            if (value is string text) writer.Write(text); else writer.Write((int)value);
        }
        socket.Send(writer.AsArray(), writer.AsArray().Length, to);
    }

    // Sends a datagram for each index from another thread, a little at a time, while the frames run.
    protected static Task SendMany(UdpClient socket, IPEndPoint to, int count, Func<int, object[]> values)
    {
        return Task.Run(() =>
        {
            for (int i = 0; i < count; i++)
            {
                Send(socket, to, values(i));
                // Pauses 1 ms at indexes 0, 10, 20 and so on, so the datagrams arrive spread over
                // frames rather than in one burst.
                if (i % 10 == 0) Thread.Sleep(1);
            }
        });
    }

    // Receives the next datagram, running the frames meanwhile; it is to hold exactly these values.
    protected static void Expect(UdpClient socket, params object[] values)
    {
        Assert.True(Until(() => socket.Available > 0), "no datagram");
        var sender = new IPEndPoint(IPAddress.Any, 0);
        var reader = new NetworkReader(socket.Receive(ref sender));
        foreach (object value in values)
            Assert.Equal(value, value is string ? (object)reader.ReadString() : reader.ReadInt32());
        // Fails if the datagram carried anything beyond the expected values.
        Assert.Equal(0, reader.Length);
    }

    public void Dispose()
    {
        Engine.Quit();
        Sql("DELETE FROM HorrorLobby");
    }
}
