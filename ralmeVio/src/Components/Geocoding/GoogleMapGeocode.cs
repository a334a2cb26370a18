using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using ralmeVio.Data.Entities;

namespace ralmeVio.Components.Geocoding
{
    /// <summary>
    /// Finds the map point of an address with the geocoding service whose base address the callers take from the
    /// setting "googleUri" (".../maps/api/geocode/"), in the output the setting "outputType" names (json or xml).
    /// An address the service can't place throws, with the service's status.
    /// </summary>
    public static class GoogleMapGeocode
    {
        public static ISpatialCoordinate GetCoordinates(string address, string key, string uri, string outputType)
        {
            string url = string.Format("{0}{1}?address={2}&key={3}", uri, outputType, Uri.EscapeDataString(address ?? ""), Uri.EscapeDataString(key ?? ""));
            string answer;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                answer = client.DownloadString(url);
            if ("xml".Equals(outputType, StringComparison.OrdinalIgnoreCase))
            {
                var response = XDocument.Parse(answer).Root;
                var location = response.Descendants("location").FirstOrDefault();
                if (location == null)
                    throw new InvalidOperationException("Geocoding " + address + ": " + (string)response.Element("status"));
                return new Coordinate((double)location.Element("lat"), (double)location.Element("lng"));
            }
            var json = JObject.Parse(answer);
            var point = json.SelectToken("results[0].geometry.location");
            if (point == null)
                throw new InvalidOperationException("Geocoding " + address + ": " + (string)json["status"]);
            return new Coordinate((double)point["lat"], (double)point["lng"]);
        }

        class Coordinate : ISpatialCoordinate
        {
            public Coordinate(double latitude, double longitude)
            {
                Latitude = latitude;
                Longitude = longitude;
            }

            public double? Latitude { get; private set; }

            public double? Longitude { get; private set; }
        }
    }
}
