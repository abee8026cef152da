/*
 * JSON root object holding country data, coordinate systems grouped into nested lists with a list
 * of titles, and three text fields.
 */
using System.Collections.Generic;

namespace SetProjectBasePoint.ProjectBasePoint
{
    public class Root
    {
        public string country { get; set; }                 // название страны
        public string country_code { get; set; }            // код страны
        public List<List<CoordinateSystem>> select { get; set; }
        public List<string> title { get; set; }
        public string txt1 { get; set; }
        public string txt2 { get; set; }
        public string txt3 { get; set; }
    }

}
