/*
 * A JSON-mapped point whose x, y and z values are kept as strings, not numbers.
 */
using Newtonsoft.Json;

namespace SetProjectBasePoint.ProjectBasePoint
{
    public class ResPoint
    {
        [JsonProperty("x")]
        public string CoordX { get; set; }
        [JsonProperty("y")]
        public string CoordY { get; set; }
        [JsonProperty("z")]
        public string CoordZ { get; set; }
    }
}
