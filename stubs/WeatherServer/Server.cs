// Replaces the outside weather service's current-weather call (XML mode) on loopback, so the game's
// weather can be fetched on this machine. Not the real service: it answers with the current weather
// of the nearest place in its data file.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace WeatherServer
{
    public static class Server
    {
        public static int requests;

        public static void Main(string[] args)
        {
            int port = 8080;
            string data = Path.Combine(AppContext.BaseDirectory, "weather.csv");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[++i]);
                else if (args[i] == "--data")
                    data = args[++i];
            }
            Start(port, data);
            Console.WriteLine("weather service on http://127.0.0.1:" + port + "/data/2.5/weather");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on 127.0.0.1 only; data is a CSV of place, lat, lon, Kelvin, description,
        /// humidity, wind m/s and wind code.</summary>
        public static HttpListener Start(int port, string data)
        {
            string[][] places = File.ReadAllLines(data).Skip(1).Select(line => line.Split(',')).ToArray();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                    Answer(listener.GetContext(), places);
            });
            return listener;
        }

        static void Answer(HttpListenerContext context, string[][] places)
        {
            Interlocked.Increment(ref requests);
            Console.WriteLine("GET " + context.Request.Url.PathAndQuery);
            // Only lat and lon are read; a key or units parameter is ignored, so this stub never
            // refuses a missing key and always sends the stored Kelvin value, whereas the public
            // service answers 401 without a valid key and converts temperatures for units such as
            // metric.
            var query = context.Request.QueryString;
            XElement answer;
            if (context.Request.Url.AbsolutePath != "/data/2.5/weather")
            {
                context.Response.StatusCode = 404;
                answer = new XElement("error", "no such call");
            }
            else if (!double.TryParse(query["lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                || !double.TryParse(query["lon"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
            {
                context.Response.StatusCode = 400;
                answer = new XElement("error", "lat and lon are required");
            }
            else
            {
                string[] p = places.OrderBy(q => Math.Pow(lat - double.Parse(q[1], CultureInfo.InvariantCulture), 2) + Math.Pow(lon - double.Parse(q[2], CultureInfo.InvariantCulture), 2)).First();
                answer = new XElement("current",
                    new XElement("city", new XAttribute("name", p[0])),
                    new XElement("temperature", new XAttribute("value", p[3]), new XAttribute("unit", "kelvin")),
                    new XElement("humidity", new XAttribute("value", p[5]), new XAttribute("unit", "%")),
                    new XElement("wind", new XElement("speed", new XAttribute("value", p[6])), new XElement("direction", new XAttribute("code", p[7]))),
                    new XElement("weather", new XAttribute("value", p[4])));
            }
            byte[] body = Encoding.UTF8.GetBytes(answer.ToString());
            context.Response.ContentType = "application/xml";
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }
    }
}
