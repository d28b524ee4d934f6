/*
 * Static helpers: one returns the first IPv4 address the local host name resolves to, the other
 * runs a command line through cmd.exe and blocks until it exits.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace MyLibrary.Utilities
{
    public class Utilities
    {
        public static string myIP()
        {
            foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    return address.ToString();
                }
            }
            // Reached when every resolved address is non-IPv4, such as IPv6 only.
            return null;
        }

        public static void RunCommand(string command)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe", "/C " + command);
            startInfo.UseShellExecute = false;
            Process.Start(startInfo).WaitForExit();
        }
    }
}
