using System;

namespace Garvanex.Mobile.Controls.CustomUnifiedMaps.Common
{
    /// <summary>
    /// What a map event is about: the pin tapped, the position tapped or the region now shown.
    /// </summary>
    public class MapEventArgs<T> : EventArgs
    {
        public MapEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
