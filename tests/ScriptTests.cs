/*
 * Checks the scripts' helpers without a scene: XMLManager reading and writing settings nodes,
 * Util_Tool time formats, and UDPManager delivering a loopback datagram to its queue.
 */
using System.IO;
using Xunit;

// The scripts share engine statics (Time, Input, the UDPManager singleton).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ScriptTests
{
    [Fact]
    public void SettingsNodesAreReadAndWritten()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "<gameConfig><UDPPort>8888</UDPPort></gameConfig>");
        XMLManager.GAME_XML_PATH = path;
        Assert.Equal("8888", XMLManager.UDPPort);
        // Without a path argument, the write goes to GAME_XML_PATH. Writing the missing Level/Hard
        // node is expected to succeed, and an absent node reads as an empty string.
        Assert.True(XMLManager.Write_XML_Node("UDPPort", "9000"));
        Assert.True(XMLManager.Write_XML_Node("Level/Hard", "3", path));
        Assert.Equal("9000", XMLManager.Read_XML_Node("UDPPort", path));
        Assert.Equal("3", XMLManager.Read_XML_Node("Level/Hard", path));
        Assert.Equal("", XMLManager.Read_XML_Node("English", path));

        // A file that does not exist reads as empty, and a write to it fails without creating it.
        string missing = path + ".missing";
        Assert.Equal("", XMLManager.Read_XML_Node("UDPPort", missing));
        Assert.False(XMLManager.Write_XML_Node("UDPPort", "1", missing));
        Assert.False(File.Exists(missing));
    }

    [Fact]
    public void TimesAreFormatted()
    {
        // 3725 s is 1 h 2 min 5 s, and 45296 s is 12 h 34 min 56 s.
        Assert.Equal("01:02:05", Util_Tool.TimeConvertStr(3725));
        Assert.Equal("12小时34分56秒", Util_Tool.TimeConvertStr2(45296));
    }

    [Fact]
    public void DatagramsSentToTheListeningPortArriveInTheQueue()
    {
        int port = Scene.FreePort();
        UDPManager udp = UDPManager.GetInstance();
        udp.dataQueue.Clear();
        udp.StartConnect(port);
        UDPManager.SendUdp(port, "127.0.0.1", "{\"MsgID\":\"1\",\"userName\":\"一号,Tom\"}");
        Scene.WaitForData();
        // The listener is closed only after the wait, so the datagram can arrive first.
        udp.UDPClose();
        Assert.Equal("{\"MsgID\":\"1\",\"userName\":\"一号,Tom\"}", udp.dataQueue.Dequeue());
    }
}
