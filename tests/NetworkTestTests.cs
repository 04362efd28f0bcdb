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
        Assert.True(Until(() => Screen.Contains("MessageBoard: [] world\n[] hello\n")));
    }
}
