/*
 * Models a location lookup reply: a status, a plus code and a list of results, each with address
 * components, a formatted address, types, a place id and geometry. Geometry gives a single point
 * plus two rectangles, each set by its northeast and southwest corners.
 */
using System.Collections.Generic;

namespace FenleRen.Models
{
    public class AddressComponent
    {
        public string long_name { get; set; }
        public string short_name { get; set; }
        public List<string> types { get; set; }
    }

    public class Bounds
    {
        public Northeast northeast { get; set; }
        public Southwest southwest { get; set; }
    }

    public class Geometry
    {
        /// <summary>
        /// Rectangles use separate Northeast and Southwest classes with the same lat and lng shape,
        /// so a corner of one kind cannot be assigned to the other property.
        /// </summary>
        public Bounds bounds { get; set; }
        public Location location { get; set; }
        public string location_type { get; set; }
        public Viewport viewport { get; set; }
    }

    public class Location
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Northeast
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class PlusCode
    {
        public string compound_code { get; set; }
        public string global_code { get; set; }
    }

    public class Result
    {
        public List<AddressComponent> address_components { get; set; }
        public string formatted_address { get; set; }
        public Geometry geometry { get; set; }
        public string place_id { get; set; }
        public List<string> types { get; set; }
    }

    public class RootObjectLatLong
    {
        public PlusCode plus_code { get; set; }
        public List<Result> results { get; set; }
        /// <summary>
        /// Reply status as text; results is null unless assigned and may be empty, so check both
        /// before reading results[0].
        /// </summary>
        public string status { get; set; }
    }

    public class Southwest
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Viewport
    {
        public Northeast northeast { get; set; }
        public Southwest southwest { get; set; }
    }
}
