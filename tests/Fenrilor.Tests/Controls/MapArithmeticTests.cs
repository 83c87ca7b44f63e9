/*
 * Checks the Xamarin.Forms.Maps geometry that the app relies on. A span built from a centre and a
 * radius keeps that radius, the distance between two known cities is the great-circle one, and
 * MoveToRegion sets VisibleRegion to the span it was given.
 */
using Xamarin.Forms.Maps;
using Xunit;

namespace Fenrilor.Tests.Controls
{
    public class MapArithmeticTests
    {
        [Fact]
        public void RegionFromCenterAndRadiusKeepsTheRadius()
        {
            var center = new Position(50.0755, 14.4378);

            var span = MapSpan.FromCenterAndRadius(center, Distance.FromMeters(2500));

            Assert.Equal(2500, span.Radius.Meters, 0);
            // Near 50° north a degree of longitude is shorter than a degree of latitude, so the
            // same radius needs more degrees of longitude.
            Assert.True(span.LongitudeDegrees > span.LatitudeDegrees);
        }

        [Fact]
        public void DistanceBetweenPositionsIsTheGreatCircle()
        {
            var prague = new Position(50.0755, 14.4378);
            var brno = new Position(49.1951, 16.6068);

            var distance = Distance.BetweenPositions(prague, brno);

            // These coordinates lie about 185 km apart, and the 1 km margin either side allows for
            // rounding in the formula.
            Assert.InRange(distance.Meters, 184000, 186000);
        }

        [Fact]
        public void MapShowsTheRegionItMovedTo()
        {
            var map = new Map();
            var span = new MapSpan(new Position(49.2, 16.6), 0.1, 0.1);

            map.MoveToRegion(span);

            Assert.Same(span, map.VisibleRegion);
        }
    }
}
