/*
 * Console host of the EyeTribe Tracker Server stand-in (see TrackerServer.cs).
 * Usage: EyeTribeServer [port]   (default 6555, loopback only)
 * Each input line "x y" sets the gaze point in screen pixels; "none" hides the eyes.
 */
using System;
using System.Globalization;

namespace EyeTribeServerStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 6555;
            using (var server = new TrackerServer(port))
            {
                server.Start();
                Console.WriteLine("EyeTribe tracker server stand-in on port {0}", server.Port);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var parts = line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    double x, y;
                    if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                        && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                    {
                        server.SetGaze(x, y);
                    }
                    else if (line.Trim() == "none")
                    {
                        server.SetGaze(null, null);
                    }
                }
            }
        }
    }
}
