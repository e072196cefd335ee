using System;

namespace Garvanex.Mobile.Infrastructure.Exceptions
{
    /// <summary>
    /// The device cannot give a position: location is unsupported, switched off or unavailable.
    /// </summary>
    public class GeolocationNotEnabledException : Exception
    {
    }
}
