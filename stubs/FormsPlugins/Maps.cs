// Stand-in for Xamarin.Forms.Maps: Map is a plain view that keeps its pins and visible region; Position, MapSpan and Distance are plain values.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public readonly struct Position
    {
        public Position(double latitude, double longitude)
        {
            // Kept as given, where the library clamps latitude to -90..90 and wraps longitude into
            // -180..180.
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public readonly struct Distance
    {
        const double MetersPerKilometer = 1000.0;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Kilometers => Meters / MetersPerKilometer;

        public static Distance FromMeters(double meters) => new Distance(meters);

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * MetersPerKilometer);
    }

    public class MapSpan
    {
        // Kilometres in one degree of latitude (the Earth's circumference over 360).
        const double KilometersPerDegree = 111.32;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        // A span whose height is the circle's diameter; degrees of longitude shrink with the cosine of the latitude.
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double latitudeDegrees = 2 * radius.Kilometers / KilometersPerDegree;
            double longitudeDegrees = latitudeDegrees / Math.Max(Math.Cos(center.Latitude * Math.PI / 180.0), 1e-9);
            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public class Pin
    {
        public PinType Type { get; set; }

        public Position Position { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }
    }

    public class Map : View
    {
        public Map()
        {
        }

        public Map(MapSpan region)
        {
            VisibleRegion = region;
        }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public bool IsShowingUser { get; set; }

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            // Takes effect at once, where the library's VisibleRegion follows the renderer after
            // the map has moved.
            VisibleRegion = mapSpan;
        }

        public void SetVisibleRegion(MapSpan value)
        {
            VisibleRegion = value;
        }
    }
}
