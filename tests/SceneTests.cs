/*
 * Drives whole scenes end to end. Scene writes a settings file that names two free loopback ports,
 * points XMLManager at it, empties the shared UDPManager queue, and then builds and starts a Host.
 * Tests feed rider datagrams to the listening port with Send, which waits until the queue holds
 * them and then runs one frame. The tests then check labels, the camera's parent, transforms and
 * engine statics. Each test class quits its host in Dispose and sleeps 100 ms before the next test
 * begins.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Builds the scenes with example/'s code, on the ports of a settings file of its own.</summary>
public static class Scene
{
    /// <summary>
    /// Both ports are chosen once per test run and shared by every test. Port is written as
    /// UDPPort, which is where Send delivers datagrams. BackPort is written as UDP_Port, which is
    /// where the first test listens for what the scene sends when it starts.
    /// </summary>
    public static readonly int Port = FreePort(), BackPort = FreePort();

    public static int FreePort()
    {
        // Binding to port 0 lets the system pick a free UDP port. The probe is closed on return,
        // so the number is only likely to be free, not reserved.
        using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
    }

    public static Host Start(Func<Host> build, bool english = false)
    {
        // Every Start rewrites the same temp file, so only the latest test's English flag is in
        // it.
        string path = Path.Combine(Path.GetTempPath(), "gameConfig.test.xml");
        File.WriteAllText(path, "<gameConfig><UDPPort>" + Port + "</UDPPort><UDP_Port>" + BackPort +
            "</UDP_Port><English>" + (english ? "true" : "false") + "</English></gameConfig>");
        XMLManager.GAME_XML_PATH = path;
        // Clearing the queue here keeps datagrams left from an earlier test out of WaitForData's
        // count and out of the new scene.
        UDPManager.GetInstance().dataQueue.Clear();
        Host host = build();
        host.Start();
        return host;
    }

    /// <summary>
    /// Polls every millisecond until the queue holds count items or 3 seconds pass. A timeout does
    /// not fail the test by itself, so a lost datagram shows up only in a later assertion.
    /// </summary>
    public static void WaitForData(int count = 1)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (UDPManager.GetInstance().dataQueue.Count < count && clock.ElapsedMilliseconds < 3000) System.Threading.Thread.Sleep(1);
    }

    /// <summary>Sends datagrams as the bikes do, then runs the one frame that reads them all.</summary>
    public static void Send(this Host host, params string[] jsons)
    {
        // Every datagram goes over loopback to Port, the port the scene was told to listen on.
        foreach (string json in jsons) UDPManager.SendUdp(Port, "127.0.0.1", json);
        WaitForData(jsons.Length);
        host.Frames(1);
    }

    /// <summary>
    /// Builds a MsgID 1 message. In userName, a comma separates the code from the name, so
    /// "A01,Tom" is later expected as "A01 Tom" or "A01\nTom". forceLeft, forceRight and steps are
    /// always fixed values.
    /// </summary>
    public static string Rider(int id, string userName, float speed, float calories)
    {
        return "{\"MsgID\":\"1\",\"ID\":" + id + ",\"userName\":\"" + userName + "\",\"speed\":" + speed +
            ",\"forceLeft\":3,\"forceRight\":-5,\"steps\":120,\"calories\":" + calories + "}";
    }

    public static void Frames(this Host host, int count)
    {
        // Each frame advances 1/30 s, so Frames(30) is one simulated second.
        for (int i = 0; i < count; i++) host.Frame(1 / 30f);
    }

    public static string Text(this Host host, string name, string child = null)
    {
        Transform t = host.Find(name).transform;
        // Reads the first Text component found on the named object or its child, or under them.
        return (child == null ? t : t.Find(child)).gameObject.GetComponentInChildren<Text>().text;
    }

    public static string CameraOn(this Host host)
    {
        // The camera is parented to the rider it follows, so the parent's name tells which rider
        // is on screen.
        return host.camera.transform.parent.gameObject.name;
    }
}

public class MainTests : IDisposable
{
    Host host;

    public void Dispose()
    {
        host.Quit();
        System.Threading.Thread.Sleep(100);
    }

    [Fact]
    public void StartTellsTheRidersSideAndTakesTheLanguageSetting()
    {
        // The receiver is bound before Start so that the message sent at start is not missed. The
        // 3000 ms timeout makes Receive throw instead of hanging if nothing arrives.
        using (UdpClient ridersSide = new UdpClient(new IPEndPoint(IPAddress.Loopback, Scene.BackPort)))
        {
            ridersSide.Client.ReceiveTimeout = 3000;
            // Passing true writes English as true, so the labels below are expected in English.
            host = Scene.Start(() => Host.BuildMain(false), true);
            IPEndPoint from = null;
            Assert.Equal("{'MsgID':'3','GameState':1}", Encoding.UTF8.GetString(ridersSide.Receive(ref from)));
        }
        Assert.Equal("Exit?", host.Text("closeTips"));
        Assert.Equal("Yes", host.Text("closeYes"));
        Assert.Equal("No", host.Text("closeNo"));
        Assert.Equal("Go Go Go!", host.Text("PlayerInfo3", "speed"));
    }

    [Fact]
    public void RidersDataIsShownAndRanksFollowDistance()
    {
        host = Scene.Start(() => Host.BuildMain(false));
        // Each of the 60 Sends runs one frame, which is two simulated seconds in all. At 12.5 km/h
        // that is about 0.007 km, which the assertion expects shown as 0.01 km.
        for (int i = 0; i < 30; i++)
        {
            host.Send(Scene.Rider(0, "A01,Tom", 12.5f, 1.5f));
            host.Send(Scene.Rider(1, "A02,Ann", 20, 2.5f));
        }
        Assert.Equal("A01 Tom", host.Text("MainUI_Name"));
        Assert.Equal("12.50 km/h", host.Text("MainUI_Speed"));
        Assert.Equal("1.50 kcal", host.Text("MainUI_Calorie"));
        Assert.Equal("0.01 km", host.Text("MainUI_Distance"));
        // Ann rides at 20 against Tom's 12.5, so she leads and Tom is ranked second. The rank is
        // formatted with a leading space.
        Assert.Equal(" 2", host.Text("MingciTxt"));
        Assert.Equal("A01\nTom", host.Text("Rider0"));
        Assert.Equal("A02\nAnn", host.Text("Rider1"));
        Assert.Equal("A02 Ann", host.Text("PlayerInfo1", "name"));
        Assert.Equal("20.00km/h", host.Text("PlayerInfo1", "speed"));
        Assert.Equal("2.50 kcal", host.Text("PlayerInfo1", "calorie"));
        Assert.Equal("0.01 km", host.Text("PlayerInfo1", "distance"));
        Assert.Equal(" 1", host.Text("PlayerInfo1", "rank"));
        Assert.Equal(" 2", host.Text("PlayerInfo0", "rank"));
        Assert.Equal(2, host.riders[0].transform.GetChild(0).localRotation.eulerAngles.z);
        Assert.True(host.riders[0].transform.position.x > -10 + 1);
        Assert.True(host.riders[1].transform.position.x > host.riders[0].transform.position.x);
        // Rider 2 has not had a datagram yet, so it is expected to be still at x -14.
        Assert.Equal(-14, host.riders[2].transform.position.x);

        // Both datagrams are waited for together and then read in the same single frame.
        host.Send(Scene.Rider(2, "A03,Bob", 5, 1), Scene.Rider(3, "A04,Eve", 5, 1));
        Assert.Equal("A03\nBob", host.Text("Rider2"));
        Assert.Equal("A04\nEve", host.Text("Rider3"));
    }

    [Fact]
    public void BadDatagramsChangeNothingAndGameStateZeroQuits()
    {
        host = Scene.Start(() => Host.BuildMain(false));
        // Neither invalid JSON nor an unknown MsgID 7 changes the labels or asks to quit.
        host.Send("not json");
        host.Send("{\"MsgID\":\"7\",\"ID\":0,\"userName\":\"A01,Tom\",\"speed\":12}");
        Assert.Equal(" ", host.Text("MainUI_Name"));
        Assert.Equal("0.00 km/h", host.Text("MainUI_Speed"));
        Assert.False(Application.quitRequested);
        // A valid rider datagram after the bad ones is still shown, so the earlier ones did not
        // stop reading.
        host.Send(Scene.Rider(0, "A01,Tom", 12.5f, 1.5f));
        Assert.Equal("12.50 km/h", host.Text("MainUI_Speed"));
        // A MsgID 2 message with GameState 0 is what makes the scene request quitting.
        host.Send("{\"MsgID\":\"2\",\"GameState\":0}");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void CameraGoesToTheClickedRiderThenToTheNextMovingOne()
    {
        host = Scene.Start(() => Host.BuildMain(false));
        Assert.Equal("Rider0", host.CameraOn());
        // Traced: the camera moves from Rider0 to Rider2 on the click. Only riders 0 and 3 then
        // get a speed. From there, each "right" goes to the next rider that has moved: 2 goes to
        // 3, 3 wraps to 0, and 0 goes to 3, skipping riders 1 and 2.
        host.Type("click PlayerInfo2");
        Assert.Equal("Rider2", host.CameraOn());
        host.Send(Scene.Rider(0, "A01,Tom", 10, 1));
        host.Send(Scene.Rider(3, "A04,Bob", 10, 1));
        host.Type("right");
        host.Frames(1);
        Assert.Equal("Rider3", host.CameraOn());
        host.Type("right");
        host.Frames(1);
        Assert.Equal("Rider0", host.CameraOn());
        host.Type("right");
        host.Frames(1);
        Assert.Equal("Rider3", host.CameraOn());
    }

    [Fact]
    public void EscapeOpensTheClosePanelAndPausesAndYesQuits()
    {
        host = Scene.Start(() => Host.BuildMain(false));
        GameObject panel = host.Find("ClosePanel");
        Assert.False(panel.activeSelf);
        // Escape toggles the close panel, and Time.timeScale goes to 0 while the panel is open and
        // back to 1 when it closes.
        host.Type("esc");
        host.Frames(1);
        Assert.True(panel.activeSelf);
        Assert.Equal(0, Time.timeScale);
        host.Type("esc");
        host.Frames(1);
        Assert.False(panel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        host.Type("click Yes");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void MusicButtonPausesAndPlays()
    {
        host = Scene.Start(() => Host.BuildMain(false));
        GameObject play = host.Find("playMusicBtn"), stop = host.Find("stopMusicBtn");
        Assert.All(host.Find("Song").GetComponents<AudioSource>(), a => Assert.True(a.isPlaying));
        // Clicking playMusicBtn pauses every AudioSource on Song and swaps which button is active.
        // Clicking stopMusicBtn undoes both.
        host.Type("click playMusicBtn");
        Assert.All(host.Find("Song").GetComponents<AudioSource>(), a => Assert.False(a.isPlaying));
        Assert.False(play.activeSelf);
        Assert.True(stop.activeSelf);
        host.Type("click stopMusicBtn");
        Assert.All(host.Find("Song").GetComponents<AudioSource>(), a => Assert.True(a.isPlaying));
        Assert.True(play.activeSelf);
        Assert.False(stop.activeSelf);
    }

    [Fact]
    public void TurnedObjectTurnsBySpeedTimesDeltaTime()
    {
        host = Scene.Start(() => Host.BuildMain(false));
        // Three frames of 1/30 s make 0.1 s, so the expected -10 degrees needs a turn of -100
        // degrees per second.
        host.Frames(3);
        Assert.Equal(-10, host.turned.transform.localRotation.eulerAngles.y, 3);
    }
}

public class ExhibitionAndDemoTests : IDisposable
{
    Host host;

    public void Dispose()
    {
        host.Quit();
        System.Threading.Thread.Sleep(100);
    }

    /// <summary>
    /// A head counts as raised only when its Outline is enabled and its anchored y is exactly 90.
    /// </summary>
    static bool Raised(GameObject head)
    {
        return head.GetComponent<Outline>().enabled && head.GetComponent<RectTransform>().anchoredPosition.y == 90;
    }

    [Fact]
    public void HeadsRowFollowsDatagramsAndRightClicks()
    {
        host = Scene.Start(Host.BuildMain1);
        Transform row = host.Find("headGroup").transform;
        Assert.Equal(4, row.childCount);
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal("head" + i, row.GetChild(i).GetComponent<Image>().sprite.name);
            Assert.Equal("玩家 " + (i + 1), row.GetChild(i).Find("name").GetComponent<Text>().text);
            // Only the first head starts raised.
            Assert.Equal(i == 0, Raised(row.GetChild(i).gameObject));
        }
        host.Send(Scene.Rider(2, "A03,Bob", 15, 1), Scene.Rider(3, "A04,Eve", 15, 1));
        Assert.Equal("A03,Bob", host.Text("2"));
        Assert.Equal("A04,Eve", host.Text("3"));
        Assert.Equal("A03,Bob", host.Text("Rider2"));
        Assert.Equal(14.99f, host.riders[2].GetComponent<Animator>().speed, 3);

        // In this scene, "right" steps through all four heads, whether or not their riders have
        // data. One press raises head 1, and three more go through 2 and 3 and wrap back to 0,
        // with the camera following each time.
        host.Type("right");
        host.Frames(1);
        Assert.True(Raised(row.GetChild(1).gameObject));
        Assert.False(Raised(row.GetChild(0).gameObject));
        Assert.Equal("Rider1", host.CameraOn());
        for (int i = 0; i < 3; i++)
        {
            host.Type("right");
            host.Frames(1);
        }
        Assert.True(Raised(row.GetChild(0).gameObject));
        Assert.Equal("Rider0", host.CameraOn());
    }

    [Fact]
    public void DemoRidersSpeedUpAndGoRound()
    {
        host = Scene.Start(Host.BuildMain2);
        Vector3 start = host.riders[3].transform.position;
        // 300 frames are ten simulated seconds. With no datagrams, every demo rider is expected to
        // reach an animator speed of about 20 and rider 3 to move more than 5 units.
        host.Frames(300);
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal("Player " + (i + 1), host.Text("Rider" + i));
            Assert.InRange(host.riders[i].GetComponent<Animator>().speed, 19.9f, 20.1f);
        }
        Assert.True((host.riders[3].transform.position - start).magnitude > 5);
        Assert.True(Screen.fullScreen);
        Assert.Equal(1920, Screen.width);
    }
}
