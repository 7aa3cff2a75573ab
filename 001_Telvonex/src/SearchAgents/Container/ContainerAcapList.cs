/*
 * Declares the single container-recognition event source: events on the application-platform topic
 * ending in Analysis/Container, whose named fields feed seven search filter types. Six fields are
 * used as they stand; only Validation goes through a converter from numeric codes to labels.
 */
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Metadata;
using System.Collections.Generic;

namespace Telvonex.SearchAgents.Container
{
    class ContainerAcapList
    {
        public static List<AcapDefinition> GetList()
        {
            const string TopicPrefix = "tnsaxis:CameraApplicationPlatform/";

            // The keys "1" to "3" and their labels are the same values and descriptions as the
            // confidence options in ContainerSearchFilterList, so a change to either list needs
            // the same change in the other.
            ListFilterValueConverter confidenceFilterValueConverter = new ListFilterValueConverter(new Dictionary<string, string>() { { "1", "Unverified" }, { "2", "Owner verified" }, { "3", "Owner and control digit verified" } });

            // The topic is the prefix plus "Analysis/Container", so a changed prefix moves this
            // definition to a different event topic.
            return new List<AcapDefinition>
            {
                new AcapDefinition(AcapType.VaxtorContainer, $"{TopicPrefix}Analysis/Container", new List<IAcapFilterDefinition>
                {
                    new ExtendedAcapFilterDefinition(SearchFilterType.ContainerCode, "ContainerCode"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Owner, "Owner"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.OwnerCode, "OwnerCode"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Size, "Size"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.SizeCode, "SizeCode"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.CityCountry, "CityCountry"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Validation, "Validation", confidenceFilterValueConverter),
                })
            };
        }
    }
}
