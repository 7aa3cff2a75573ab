/*
 * Groups an optional translation and an optional scale as one transformation.
 */
namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Transformation
    {
        public Translate Translate { get; set; }

        public Scale Scale { get; set; }
    }
}
