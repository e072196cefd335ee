/*
 * Prism pub-sub event that carries a LatLng as its payload.
 */
using Prism.Events;
using Garvanex.Sdk.Route;
using Garvanex.Mobile.Core;

namespace Garvanex.Mobile.Core.Events
{
    public class PositionUpdatedEvent : PubSubEvent<LatLng> { }
}
