using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations
{
    /// <summary>
    /// A line through its positions, in the order they were added.
    /// </summary>
    public class PolylineOverlay : IPolylineOverlay
    {
        private readonly List<Position> positions = new List<Position>();

        public Color StrokeColor { get; set; }
        public float LineWidth { get; set; }

        /// <summary>The smallest region that holds the whole line; null for an empty line.</summary>
        public MapRegion BoundingBox
        {
            get
            {
                if (!positions.Any())
                    return null;
                var region = new MapRegion(positions[0], 0, 0);
                foreach (var position in positions.Skip(1))
                    region.Include(position);
                return region;
            }
        }

        public void Add(Position item) => positions.Add(item);

        public IEnumerator<Position> GetEnumerator() => positions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
