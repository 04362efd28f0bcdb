/*
 * Listens on port 4100 in the network test scene, sends two messages to itself, and checks that
 * the board lists them newest first. After that, 5000 datagrams from a test socket must all appear
 * within the time limit.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

public class NetworkTestTests : SceneTest
{
    [Fact]
    public void MessagesSentToTheListeningPortAppearOnTheBoardNewestFirst()
    {
        Scene scene = Scene.NetTest();
        scene.Do("myport 4100");
        scene.Do("listen");
        scene.Do("ip 127.0.0.1");
        scene.Do("port 4100");
        scene.Do("message hello");
        scene.Do("send");
        scene.Do("message world");
        scene.Do("send");
        // Each board line starts with "[]" before the message text.
        Assert.True(Until(() => Screen.Contains("MessageBoard: [] world\n[] hello\n")));

        using (var socket = new UdpClient(0))
        {
            Task burst = SendMany(socket, new IPEndPoint(IPAddress.Loopback, 4100), 5000, i => new object[] { "m" });
            Assert.True(Until(() => burst.IsCompleted && Regex.Matches(Screen, @"\[\] m\n").Count == 5000, 20));
        }
    }
}
