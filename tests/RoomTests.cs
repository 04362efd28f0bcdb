/*
 * Checks the UDP exchange between a room and its players, with the test's sockets acting as the
 * other side. A joining player sends its name and lists what the room sends back, while a host
 * numbers the players who join and tells each of them about the others.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// One process holds one NetworkHandler: the other side of each exchange is a socket of the test.
public class RoomTests : SceneTest
{
    /// <summary>
    /// The port where a room created by this process is expected to answer.
    /// </summary>
    static readonly IPEndPoint Host = new IPEndPoint(IPAddress.Loopback, 3001);
    /// <summary>
    /// The port the tests send to when they act as the room toward a player that joined.
    /// </summary>
    static readonly IPEndPoint Player = new IPEndPoint(IPAddress.Loopback, 3000);

    [Fact]
    public void PlayerSendsItsNameToTheRoomsAddressAndListsWhoIsThere()
    {
        Sql("INSERT INTO HorrorLobby VALUES ('Crypt', '127.0.0.2', '127.0.0.3', 4001), ('Attic', '127.0.0.1', '127.0.0.3', 3001)");
        Scene scene = Scene.Lobby();
        scene.Do("name Bob");
        Assert.True(Until(() => Screen.Contains("Room: Attic")));
        using (var internet = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 4001)))
        using (var lan = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.3"), 3001)))
        {
            scene.Do("join 1");
            Expect(internet, 1, "Bob");
            // Players the room sends are listed after the joining player's own name, in the order
            // they arrive.
            Send(internet, Player, 1, 101, "Carol");
            Send(internet, Player, 1, 100, "Alice");
            Assert.True(Until(() => Screen.Contains("Player: Bob\nPlayer: Carol\nPlayer: Alice\n")));
            // A 0 followed by a number removes that player from the list.
            Send(internet, Player, 0, 101);
            Assert.True(Until(() => !Screen.Contains("Player: Carol")));

            scene.Do("exit");
            // Exiting tells the room with a bare 0.
            Expect(internet, 0);
            Assert.True(Until(() => !Screen.Contains("JoinButton")) && Until(() => Screen.Contains("Room: Attic")));
            scene.Do("join 2");
            // For Attic the name is expected at the LAN address, not at the public one.
            Expect(lan, 1, "Bob");
            Send(lan, Player, 1, 100, "Alice");
            Assert.True(Until(() => Screen.Contains("Player: Bob\nPlayer: Alice\n")));
            Send(lan, Player, 0, 100);
            Assert.True(Until(() => !Screen.Contains("Player: Alice")));

            // Datagrams that come in while the frames run are all read.
            Task burst = SendMany(lan, Player, 5000, i => new object[] { 1, 200 + i, "Zed" });
            Assert.True(Until(() => burst.IsCompleted && Regex.Matches(Screen, "Player: Zed").Count == 5000, 20));
        }
    }

    [Fact]
    public void HostListsItsPlayersAndTellsThemWhoJoinsAndLeaves()
    {
        Scene scene = Scene.Lobby();
        scene.Do("room Crypt");
        scene.Do("name Alice");
        scene.Do("create");
        Assert.True(Until(() => Screen.Contains("LobbyRoomName: Crypt")));
        using (var bob = new UdpClient(0))
        using (var carol = new UdpClient(0))
        {
            Send(bob, Host, 1, "Bob");
            // A newcomer gets the players already there, newest first, and those already there
            // hear of the newcomer: Carol gets 101 Bob, then 100 Alice, and Bob gets 102 Carol.
            Expect(bob, 1, 100, "Alice");
            Send(carol, Host, 1, "Carol");
            Expect(carol, 1, 101, "Bob");
            Expect(carol, 1, 100, "Alice");
            Expect(bob, 1, 102, "Carol");
            Assert.True(Until(() => Screen.Contains("Player: Alice\nPlayer: Bob\nPlayer: Carol\n")));

            Send(bob, Host, 0);
            // When Bob leaves, the others are told 0 with his number, 101.
            Expect(carol, 0, 101);
            Assert.True(Until(() => !Screen.Contains("Player: Bob")));

            // The row is added before the exit, so the list shown afterwards must show Tomb and no
            // longer list Crypt.
            Sql("INSERT INTO HorrorLobby VALUES ('Tomb', '127.0.0.2', '127.0.0.3', 4001)");
            scene.Do("exit");
            // The host's leaving reaches Carol as 0 with the host's own number, 100.
            Expect(carol, 0, 100);
            Assert.True(Until(() => Screen.Contains("Room: Tomb") && !Screen.Contains("Room: Crypt")));

            // Carol, still listed when the host left, comes back as 101; Bob as 102.
            scene.Do("create");
            Assert.True(Until(() => Screen.Contains("LobbyRoomName: Crypt")));
            Send(carol, Host, 1, "Carol");
            // Bob left earlier, so Carol hears only of Alice.
            Expect(carol, 1, 100, "Alice");
            Send(bob, Host, 1, "Bob");
            Assert.True(Until(() => Screen.Contains("Player: Alice\nPlayer: Carol\nPlayer: Bob\n")));
            Send(bob, Host, 0);
            Assert.True(Until(() => !Screen.Contains("Player: Bob")));
        }
    }
}
