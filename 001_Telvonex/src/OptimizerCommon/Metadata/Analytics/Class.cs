/*
 * Wraps a single class candidate, the object's classification, for XML serialisation.
 */
namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Class
    {
        public ClassCandidate ClassCandidate { get; set; }
    }
}
