using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Net.Http;

namespace SetProjectBasePoint.ProjectBasePoint
{
	/// <summary>
	/// Converts coordinates between the selected coordinate system and WGS 84 (longitude, latitude
	/// in degrees) through the coordinate web service at ServerAddress. A converted point comes
	/// back as a ResPoint; anything else (no server set, no network, a bad reply) comes back as the
	/// message text, which IsCorrectDataFromServer refuses.
	/// </summary>
	public static class WebBL
	{
		private const string Wgs84 = "4326";
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

		/// <summary>The service's address; the request adds ?from=..&amp;to=..&amp;x=..&amp;y=.. and the reply is the point as JSON (ResPoint).</summary>
		public static string ServerAddress { get; set; } = System.Environment.GetEnvironmentVariable("SPBP_COORDINATE_SERVER");

		public static object ConvertBackToWGS(string code, (double lon, double lat) point) => Convert(code, Wgs84, point);

		public static object WorkWithCoords(CoordinateSystem cs, (double X, double Y) point) => Convert(Wgs84, cs?.code, point);

		public static bool IsCorrectDataFromServer(object result) => result is ResPoint;

		private static object Convert(string from, string to, (double X, double Y) point)
		{
			if (string.IsNullOrEmpty(ServerAddress))
				return "No coordinate server is set";
			try
			{
				string query = string.Format(CultureInfo.InvariantCulture, "{0}?from={1}&to={2}&x={3}&y={4}",
					ServerAddress, Uri.EscapeDataString(from ?? string.Empty), Uri.EscapeDataString(to ?? string.Empty), point.X, point.Y);
				return JsonConvert.DeserializeObject<ResPoint>(client.GetStringAsync(query).GetAwaiter().GetResult());
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}
	}
}
