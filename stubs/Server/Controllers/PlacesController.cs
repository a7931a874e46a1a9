// Stand-in for the FenleRen backend (Google subset, maps/api/...): the Places autocomplete (cities, and street
// addresses "Street, City, ST, USA") and the reverse geocoding (nearest city to a lat/long) the app asks Google for,
// answered from the small table of US cities and streets in places.json (copied beside the server), matched by
// prefix, case-insensitive. The Google JSON shapes the app reads: predictions/status and results/status.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    [AllowAnonymous]
    public class PlacesController : Controller
    {
        const int MaxPredictions = 5;
        const double MaxDistanceKm = 60;

        public class Place
        {
            public string city { get; set; }
            public string state { get; set; }
            public string stateName { get; set; }
            public double lat { get; set; }
            public double lng { get; set; }
            public List<string> streets { get; set; }
            public string Description => city + ", " + state + ", USA";
        }

        static readonly Lazy<List<Place>> Table = new Lazy<List<Place>>(() =>
            JsonSerializer.Deserialize<List<Place>>(System.IO.File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "places.json"))));

        // types=(cities): cities only; types=geocode: cities then addresses; no types: addresses. A leading house
        // number is kept in front of the street it matches ("12 Cong" -> "12 Congress Avenue, Austin, TX, USA").
        [HttpGet("maps/api/place/autocomplete/json")]
        public IActionResult Autocomplete([FromQuery] string input, [FromQuery] string types, [FromQuery] string key)
        {
            // Any non-empty key passes here, while Google also rejects keys that are invalid or
            // not enabled for the API with REQUEST_DENIED.
            if (string.IsNullOrEmpty(key)) return Json(new { predictions = new object[0], status = "REQUEST_DENIED" });
            var text = input?.Trim();
            if (string.IsNullOrEmpty(text)) return Json(new { predictions = new object[0], status = "INVALID_REQUEST" });

            var found = new List<(string description, string place_id)>();
            // Only table names that start with the typed text match, ignoring case, while Google's
            // autocomplete matches far more loosely against all of its map data.
            if (types == "(cities)" || types == "geocode")
                found.AddRange(Table.Value.Where(p => Starts(p.Description, text)).Select(p => (p.Description, Id(p.Description))));
            if (types != "(cities)")
            {
                var number = new string(text.TakeWhile(char.IsDigit).ToArray());
                var rest = number.Length > 0 && text.Length > number.Length && text[number.Length] == ' ' ? text.Substring(number.Length + 1).TrimStart() : text;
                if (rest == text) number = "";
                foreach (var p in Table.Value)
                    foreach (var s in p.streets)
                    {
                        var address = s + ", " + p.Description;
                        if (!Starts(address, rest)) continue;
                        var description = number.Length > 0 ? number + " " + address : address;
                        found.Add((description, Id(description)));
                    }
            }
            // Each prediction carries only description and place_id, while Google adds fields such
            // as structured_formatting, terms and types, and its place_id is an opaque token
            // rather than one built from the text, as Id does.
            var predictions = found.Take(MaxPredictions).Select(f => new { f.description, f.place_id }).ToList();
            return Json(new { predictions, status = predictions.Count > 0 ? "OK" : "ZERO_RESULTS" });
        }

        // latlng=LAT,LNG: the nearest city of the table (within MaxDistanceKm) as a locality result and its state as
        // an administrative_area_level_1 result, filtered by the result_type values asked for.
        [HttpGet("maps/api/geocode/json")]
        public IActionResult Geocode([FromQuery] string latlng, [FromQuery(Name = "result_type")] string[] resultTypes, [FromQuery] string key)
        {
            var empty = new object[0];
            if (string.IsNullOrEmpty(key)) return Json(new { results = empty, status = "REQUEST_DENIED" });
            var parts = (latlng ?? "").Split(',');
            if (parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lng)
                || Math.Abs(lat) > 90 || Math.Abs(lng) > 180)
                return Json(new { results = empty, status = "INVALID_REQUEST" });

            var nearest = Table.Value.OrderBy(p => DistanceKm(lat, lng, p.lat, p.lng)).First();
            // A point farther than MaxDistanceKm from every table city gives ZERO_RESULTS, and
            // only locality and state results are built below, while Google also returns street
            // addresses, postal codes and other result types.
            if (DistanceKm(lat, lng, nearest.lat, nearest.lng) > MaxDistanceKm) return Json(new { results = empty, status = "ZERO_RESULTS" });

            var wanted = (resultTypes ?? new string[0]).SelectMany(t => t.Split('|')).Where(t => t.Length > 0).ToList();
            var country = Component("United States", "US", "country");
            var state = Component(nearest.stateName, nearest.state, "administrative_area_level_1");
            var results = new List<object>();
            if (wanted.Count == 0 || wanted.Contains("locality"))
                results.Add(Result(new[] { Component(nearest.city, nearest.city, "locality"), state, country },
                    nearest.Description, nearest.lat, nearest.lng, "locality"));
            if (wanted.Count == 0 || wanted.Contains("administrative_area_level_1"))
                results.Add(Result(new[] { state, country }, nearest.stateName + ", USA",
                    Table.Value.Where(p => p.state == nearest.state).Average(p => p.lat),
                    Table.Value.Where(p => p.state == nearest.state).Average(p => p.lng), "administrative_area_level_1"));
            return Json(new { results, status = results.Count > 0 ? "OK" : "ZERO_RESULTS" });
        }

        static bool Starts(string text, string prefix) => text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);

        static string Id(string description) => "local-" + new string(description.ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '-').ToArray());

        static object Component(string longName, string shortName, string type) =>
            new { long_name = longName, short_name = shortName, types = new[] { type, "political" } };

        static object Result(object[] components, string formatted, double lat, double lng, string type) => new
        {
            address_components = components,
            formatted_address = formatted,
            geometry = new
            {
                location = new { lat, lng },
                location_type = "APPROXIMATE",
                viewport = new { northeast = new { lat = lat + 0.1, lng = lng + 0.1 }, southwest = new { lat = lat - 0.1, lng = lng - 0.1 } },
            },
            place_id = Id(formatted),
            types = new[] { type, "political" },
        };

        static double DistanceKm(double lat1, double lng1, double lat2, double lng2)
        {
            double R(double d) => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(R(lat2 - lat1) / 2), 2) + Math.Cos(R(lat1)) * Math.Cos(R(lat2)) * Math.Pow(Math.Sin(R(lng2 - lng1) / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }
    }
}
