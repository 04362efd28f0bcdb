/*
 * Runs the lobby scene against the lobby service's table and checks what the printed screen shows:
 * rooms read from the table, a created room that is published and answers on UDP port 3001, the
 * default player name, and the toggle's colours. Each test drives the scene only through Do
 * commands and waits on the screen with Until.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

public class LobbyTests : SceneTest
{
    [Fact]
    public void LobbyListsTheRoomsOfTheServiceAndListsThemAgainWhenReopened()
    {
        Sql("INSERT INTO HorrorLobby VALUES ('Crypt', '127.0.0.2', '127.0.0.3', 4001), ('Attic', '127.0.0.1', '127.0.0.3', 3001)");
        Scene scene = Scene.Lobby();
        Assert.True(Until(() => Screen.Contains("Room: Attic")));
        // Rows appear in the order the table returns them, Crypt before Attic, each followed by
        // its Join label.
        Assert.Contains("Room: Crypt\nJoinButton: Join\nRoom: Attic\nJoinButton: Join\n", Screen);

        // This row is added after the list was shown, so it can only appear once "menu" reruns the
        // lobby's OnEnable. Exactly three Join labels show that the earlier rows were not kept
        // beside the new ones.
        Sql("INSERT INTO HorrorLobby VALUES ('Cellar', '127.0.0.4', '127.0.0.3', 3001)");
        scene.Do("menu");
        Assert.True(Until(() => Screen.Contains("Room: Cellar")));
        Assert.Equal(3, Regex.Matches(Screen, "JoinButton").Count);
    }

    [Fact]
    public void CreatePublishesTheRoomAndItsServerAnswersOnPort3001()
    {
        Scene scene = Scene.Lobby();
        scene.Do("room Tom's Crypt");
        scene.Do("name Alice");
        scene.Do("create");
        Assert.True(Until(() => Screen.Contains("LobbyRoomName: Tom's Crypt")));
        Assert.Contains("Player: Alice", Screen);

        using (var player = new UdpClient(0))
        {
            Send(player, new IPEndPoint(IPAddress.Loopback, 3001), 1, "Bob");
            // The created room answers a new player with its own entry, 100 and "Alice".
            Expect(player, 1, 100, "Alice");
        }

        scene.Do("menu");
        Assert.True(Until(() => Screen.Contains("Room: Tom's Crypt")));
    }

    [Fact]
    public void CreateWithoutRoomNameDoesNothingAndPlayerNameDefaultsToPeter()
    {
        Scene scene = Scene.Lobby();
        scene.Do("create");
        // A condition that never holds only lets frames run, which gives a wrongly created room
        // time to show.
        Until(() => false, 1);
        Assert.DoesNotContain("LobbyRoomName", Screen);

        scene.Do("room Crypt");
        scene.Do("create");
        // With the name field left empty, the player is listed as Peter.
        Assert.True(Until(() => Screen.Contains("Player: Peter")));
        scene.Do("menu");
        Assert.True(Until(() => Screen.Contains("Room: Crypt")));
        Assert.Single(Regex.Matches(Screen, "JoinButton"));
    }

    [Fact]
    public void ToggleFlipsOnClickAndShowsTheHoverColourOfItsState()
    {
        Scene scene = Scene.Lobby();
        // The toggle starts off and red: offColor (1, 0, 0) prints as RGBA(1.000, 0.000, 0.000,
        // 1.000).
        Assert.True(Until(() => Screen.Contains("Toggle: Off\nToggle: RGBA(1.000, 0.000, 0.000, 1.000)")));
        scene.Do("enter");
        Assert.Contains("Toggle: RGBA(1.000, 0.500, 0.500, 1.000)", Screen);
        scene.Do("click");
        Assert.Contains("Toggle: On\nToggle: RGBA(0.000, 1.000, 0.000, 1.000)", Screen);
        scene.Do("leave");
        // Leaving and entering again shows the hover colour of the new state, (0.5, 1, 0.5).
        scene.Do("enter");
        Assert.Contains("Toggle: RGBA(0.500, 1.000, 0.500, 1.000)", Screen);
        scene.Do("leave");
        Assert.Contains("Toggle: RGBA(0.000, 1.000, 0.000, 1.000)", Screen);
    }
}
