/*
 * Radar details for one object: polar position, velocity and size, each an optional child element.
 */
namespace Telvonex.OptimizerCommon.Metadata.Analytics.RadarExtensions
{
    public class RadarObjectInfo
    {
        public PolarCoordinate PolarCoordinate { get; set; }

        public Velocity Velocity { get; set; }

        public Size Size { get; set; }
    }
}
