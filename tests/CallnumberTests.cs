/*
 * Tests Callnumber's XML building, the one-line frame around it and the socket send. The first two
 * tests check CreatXml and CreatCommand directly. The third listens at the ServiceIp and Port from
 * the VoiceSetting.xml beside the test binary, reads one line and replies, and the fourth expects
 * the send to fail with no listener.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CallNuber;
using Xunit;

public class CallnumberTests
{
    [Fact]
    public void CreatXmlWritesTheKeshiAndCapsTheWaitingListAtTen()
    {
        List<string> waiting = Enumerable.Range(1, 15).Select(i => "P" + i).ToList();
        XElement keshi = XElement.Parse(new Callnumber().CreatXml("A001", "张三", "内科", waiting, new DateTime(2026, 12, 23, 9, 5, 7))).Element("keshi");
        Assert.Equal("内科", keshi.Attribute("ksname").Value);
        Assert.Equal("2026-12-23 09:05:07", keshi.Element("currentTime").Value);
        Assert.Equal("A001", keshi.Element("callnum").Value);
        // The patient comes first, then only the first ten of the fifteen waiting names, so eleven
        // paint elements.
        Assert.Equal(new[] { "张三" }.Concat(waiting.Take(10)), keshi.Elements("paint").Select(p => p.Value));
    }

    [Fact]
    public void CreatCommandIsOneLineWhoseLengthFieldCountsItsXml()
    {
        Callnumber callnumber = new Callnumber();
        string command = callnumber.CreatCommand(callnumber.CreatXml("A001", "张三", "内科", new List<string> { "李四" }, DateTime.Now));
        Match frame = Regex.Match(command, @"^BEGIN\|CALLNUMBER\|(\d+)\|(.*)\|END$", RegexOptions.Singleline);
        // Singleline lets the pattern match across newlines, so this separate check is what keeps
        // the command to one line.
        Assert.DoesNotContain("\n", command);
        // The length field counts the characters of the XML between its bars.
        Assert.Equal(frame.Groups[2].Length.ToString(), frame.Groups[1].Value);
    }

    [Fact]
    public async Task SendContentToXiaoMiSendsTheCommandLineAndReturnsZero()
    {
        XElement setting = XElement.Load(Path.Combine(AppContext.BaseDirectory, "VoiceSetting.xml"));
        using TcpListener listener = new TcpListener(IPAddress.Parse(setting.Element("ServiceIp").Value), int.Parse(setting.Element("Port").Value));
        listener.Start();
        // Accepting on a background task lets SendContentToXiaoMi connect from the test thread.
        Task<string> device = Task.Run(() =>
        {
            using TcpClient client = listener.AcceptTcpClient();
            string line = new StreamReader(client.GetStream()).ReadLine();
            client.GetStream().Write("OK"u8);
            return line;
        });
        Callnumber callnumber = new Callnumber();
        List<string> waiting = new List<string> { "李四" };
        DateTime time = DateTime.Today;
        Assert.Equal("0", callnumber.SendContentToXiaoMi("A001", "张三", "内科", waiting, time));
        // The device's line must equal the whole frame built from the same arguments and time.
        Assert.Equal(callnumber.CreatCommand(callnumber.CreatXml("A001", "张三", "内科", waiting, time)), await device);
    }

    [Fact]
    public void SendContentToXiaoMiThrowsWhenNothingListens()
    {
        // This holds only when nothing listens at the configured address.
        Assert.Throws<SocketException>(() => new Callnumber().SendContentToXiaoMi("A001", "张三", "内科", new List<string>(), DateTime.Now));
    }
}
