/*
 * Pairs a metadata key with a conversion of filter value strings.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public interface IAcapFilterDefinition
    {
        string MetadataKey { get;  }

        string GetValue(string value);
    }
}
