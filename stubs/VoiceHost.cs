// Stand-in for the voice announcement device at ServiceIp:Port in src/VoiceSetting.xml: it prints
// each call-number command and answers whether its frame is good. Run from the project's root.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Xml.Linq;

// Accepts one connection at a time, reads one line, checks the frame, then the length field, then
// the XML, and replies with the first failure or good.
XElement setting = XElement.Load("src/VoiceSetting.xml");
TcpListener listener = new TcpListener(IPAddress.Parse(setting.Element("ServiceIp")!.Value), int.Parse(setting.Element("Port")!.Value));
listener.Start();
Console.WriteLine("Listening on " + listener.LocalEndpoint);
while (true)
{
    using TcpClient client = listener.AcceptTcpClient();
    string answer = Check(new StreamReader(client.GetStream()).ReadLine() ?? "");
    Console.WriteLine(answer);
    client.GetStream().Write(System.Text.Encoding.UTF8.GetBytes(answer));
}

static string Check(string line)
{
    Match frame = Regex.Match(line, @"^BEGIN\|CALLNUMBER\|(\d+)\|(.*)\|END$");
    if (!frame.Success) return "bad frame";
    if (frame.Groups[1].Value != frame.Groups[2].Length.ToString()) return "bad length";
    XElement keshi;
    try { keshi = XElement.Parse(frame.Groups[2].Value).Element("keshi") ?? throw new System.Xml.XmlException(); }
    catch (System.Xml.XmlException) { return "bad xml"; }
    List<string> paints = keshi.Elements("paint").Select(p => p.Value).ToList();
    Console.WriteLine($"{keshi.Attribute("ksname")?.Value} {keshi.Element("currentTime")?.Value} number {keshi.Element("callnum")?.Value}, patient {paints.FirstOrDefault()}, waiting: {string.Join(", ", paints.Skip(1))}");
    return "good";
}
