// The phone host stand-in's start: the app on a stand-in phone, driven by a user's touches read one a
// line from standard input (show, type, tap, switch, pin, hold, map, pan, back, wait, quit).
using System;

namespace Garvanex.Mobile.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var host = new PhoneHost(HostSettings.From(args), Console.Out))
            {
                host.Start();
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    Console.WriteLine($"> {line}");
                    if (!host.Execute(line))
                        break;
                }
            }
        }
    }
}
