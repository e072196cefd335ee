// Stand-in for Plugin.Geolocator: a plain stand-in of the phone's location. The position is a value
// that a caller (the host, a test) sets; with none set, location is not available.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) => Position = position;

        public Position Position { get; }
    }

    public enum ActivityType
    {
        Other,
        AutomotiveNavigation,
        Fitness,
        OtherNavigation
    }

    public class ListenerSettings
    {
        public ActivityType ActivityType { get; set; }
        public bool AllowBackgroundUpdates { get; set; }
    }
}

namespace Plugin.Geolocator
{
    public class GeolocatorImplementation
    {
        private Position position;

        public event EventHandler<PositionEventArgs> PositionChanged;

        /// <summary>The device's position; setting it while listening raises PositionChanged.</summary>
        public Position Position
        {
            get => position;
            set
            {
                position = value;
                if (IsListening && value != null)
                    PositionChanged?.Invoke(this, new PositionEventArgs(value));
            }
        }

        /// <summary>
        /// Only stored in this stub; it changes nothing.
        /// </summary>
        public double DesiredAccuracy { get; set; }
        public bool IsListening { get; private set; }
        /// <summary>
        /// Always true in this stub, where the plugin reports whether location is turned on for the
        /// device.
        /// </summary>
        public bool IsGeolocationEnabled => true;
        public bool IsGeolocationAvailable => Position != null;

        /// <summary>
        /// The timeout and heading are ignored: with no position set, this throws at once instead
        /// of waiting for a fix.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            token?.ThrowIfCancellationRequested();
            if (Position == null)
                throw new InvalidOperationException("Location is not available");
            return Task.FromResult(Position);
        }

        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
        {
            IsListening = true;
            if (Position != null)
                PositionChanged?.Invoke(this, new PositionEventArgs(Position));
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }
    }

    public static class CrossGeolocator
    {
        public static bool IsSupported => true;

        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }
}
