/*
 * Builds an XML call-number announcement and sends it as a framed text command over TCP to a host
 * and port read once, at construction, from VoiceSetting.xml in the application's base directory.
 * SendContentToXiaoMi runs the steps in order. CreatXml fills the shared sendcontentElement field,
 * CreatCommand wraps that text, and SendCommand opens a new connection for each call, sends, reads
 * a reply and closes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using System.IO;
using System.Net.Sockets;

namespace CallNuber
{
    public class Callnumber
    {
        private String xiaomiIp;
        private int xiaomiPort;
        private XElement sendcontentElement;
        public Callnumber()
        {
            // A missing file, a missing ServiceIp or Port element, or a non-numeric port makes the
            // constructor throw.
            XElement Setting = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"VoiceSetting.xml"));
            xiaomiIp = Setting.Element("ServiceIp").Value;
            xiaomiPort = Convert.ToInt32(Setting.Element("Port").Value);
        }

        public String SendContentToXiaoMi(string callnumContent, string examPaintName, string ksName, List<string> paintNameList, DateTime currentTime)
        {
            CreatXml(callnumContent, examPaintName, ksName, paintNameList, currentTime);
            String sendCommand = CreatCommand(sendcontentElement.ToString());
            SendCommand(sendCommand);
            // The result is "0" whenever it returns, and a failure surfaces as an exception.
            return "0";
        }

        public String CreatXml(string callnumContent, string examPaintName, string ksName, List<string> paintNameList, DateTime currentTime)
        {
            sendcontentElement = new XElement("root", new XElement("keshi", new XAttribute("ksname", ksName)));
            XElement keshiElement = sendcontentElement.Element("keshi");
            keshiElement.Add(new XElement("currentTime", currentTime.ToString("yyyy-MM-dd HH:mm:ss")));
            keshiElement.Add(new XElement("callnum", callnumContent));
            keshiElement.Add(new XElement("paint", examPaintName));
            // The waiting list is capped at ten, so a list of 15 names adds 10 more paint elements
            // after the called patient's.
            int m = 0;
            foreach (string pStr in paintNameList)
            {
                keshiElement.Add(new XElement("paint", pStr));
                m = m + 1;
                if (m >= 10)
                {
                    break;
                }
            }

            return sendcontentElement.ToString();
        }
        public String CreatCommand(String content)
        {
            String Command;
            // The XML's line breaks are stripped first, so the length counts what is sent.
            content = content.Replace(Environment.NewLine, "");
            Command = "BEGIN|CALLNUMBER|" + content.Length.ToString() + "|" + content + "|END";
            return Command;
        }

        public void SendCommand(String command)
        {
            using Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(xiaomiIp, xiaomiPort);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(command);
            SocektHelp.Extra.SendString(socket, sb.ToString());
            SocektHelp.Extra.ReiceivString(socket);
            socket.Close();
        }
    }
}
