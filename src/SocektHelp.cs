/*
 * Text over a connected socket, as Callnumber.SendCommand uses it: UTF-8 both ways.
 */
using System;
using System.Net.Sockets;
using System.Text;

namespace SocektHelp
{
    public static class Extra
    {
        public static void SendString(Socket socket, String text)
        {
            socket.Send(Encoding.UTF8.GetBytes(text));
        }

        public static String ReiceivString(Socket socket)
        {
            byte[] buffer = new byte[1024];
            int count = socket.Receive(buffer);
            return Encoding.UTF8.GetString(buffer, 0, count);
        }
    }
}
