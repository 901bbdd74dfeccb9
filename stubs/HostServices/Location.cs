// Stand-in for the Windows location service (System.Device.Location: GeoCoordinateWatcher, GeoCoordinate),
// which is .NET Framework only. This machine has no location source, so the position is always unknown.
namespace System.Device.Location
{
    public class GeoCoordinate
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate(double.NaN, double.NaN);

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool IsUnknown
        {
            get { return double.IsNaN(Latitude) || double.IsNaN(Longitude); }
        }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T location)
        {
            Location = location;
        }

        public T Location { get; }
    }

    public class GeoCoordinateWatcher
    {
        public GeoCoordinateWatcher()
        {
            Position = new GeoPosition<GeoCoordinate>(GeoCoordinate.Unknown);
        }

        public GeoPosition<GeoCoordinate> Position { get; }

        public void Start()
        {
        }
    }
}
