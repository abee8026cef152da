// Stand-in for the coordinate web service that 025's WebBL asks: an HTTP server on this machine (localhost, the port
// from its argument) answering ?from=&to=&x=&y= with the point converted between the two EPSG systems by ProjNET, as
// JSON {"x","y","z"} (ResPoint). WGS 84 (4326) is in degrees (x longitude, y latitude); the WGS 84 / UTM zones
// (326zz north, 327zz south) are in millimetres, the unit 025 sends and reads for a system in metres.
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace CoordinateServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("Coordinate service at http://localhost:" + args[0] + "/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        /// <summary>Starts listening on localhost at the port and answers each request on the thread pool until stopped.</summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    Task.Run(() => Answer(context));
                }
            });
            return listener;
        }

        private static void Answer(HttpListenerContext context)
        {
            string body;
            try
            {
                var q = context.Request.QueryString;
                (CoordinateSystem from, double fromScale) = Epsg(q["from"]);
                (CoordinateSystem to, double toScale) = Epsg(q["to"]);
                double x = double.Parse(q["x"], CultureInfo.InvariantCulture) / fromScale;
                double y = double.Parse(q["y"], CultureInfo.InvariantCulture) / fromScale;
                (double X, double Y) = new CoordinateTransformationFactory().CreateFromCoordinateSystems(from, to).MathTransform.Transform(x, y);
                body = string.Format(CultureInfo.InvariantCulture, "{{\"x\":\"{0:R}\",\"y\":\"{1:R}\",\"z\":\"0\"}}", X * toScale, Y * toScale);
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 400;
                body = ex.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>The system of an EPSG code and its unit on the wire per unit of the system (1 for degrees, 1000 for metres).</summary>
        private static (CoordinateSystem, double) Epsg(string code)
        {
            int epsg = int.Parse(code, CultureInfo.InvariantCulture);
            if (epsg == 4326)
                return (GeographicCoordinateSystem.WGS84, 1);
            if (epsg > 32600 && epsg <= 32660 || epsg > 32700 && epsg <= 32760)
                return (ProjectedCoordinateSystem.WGS84_UTM(epsg % 100, epsg < 32700), 1000);
            throw new ArgumentException("EPSG:" + code + " is not one this service converts (4326, 32601-32660, 32701-32760)");
        }
    }
}
