/*
 * Enumerates the Acap kinds known to event search, with zero as Unknown.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public enum AcapType
    {
        Unknown = 0,
        Alpv = 1,
        FfGroup = 2,
        FfGroupCammra = 3,
        Vaxtor = 4,
        VaxtorContainer = 5,
    }
}
