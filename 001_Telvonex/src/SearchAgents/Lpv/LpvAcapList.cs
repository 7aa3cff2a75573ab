/*
 * Lists the four acap definitions searched for vehicle plate events. Each definition pairs an
 * AcapType with an event topic under a common prefix, and maps each supported SearchFilterType to
 * the metadata key that holds it. FfGroupCammra supports all seven filter types, Alpv and FfGroup
 * support only the license plate, and Vaxtor supports plate, country and direction. Where a
 * converter is given, it turns filter values into the form that acap's metadata uses.
 */
namespace Telvonex.SearchAgents.Lpv
{
    using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
    using Telvonex.SearchAgents.Filters;
    using Telvonex.SearchAgents.Metadata;
    using System.Collections.Generic;

    internal class LpvAcapList
    {
        public static List<AcapDefinition> GetList()
        {
            // Each topic is this prefix followed by a suffix, for example the prefix plus "LPR".
            var topicPrefix = "tnsaxis:CameraApplicationPlatform/";
            // One converter instance is shared by five of the FfGroupCammra keys.
            var sentenceCaseValue = new SentenceCaseFilterValueConverter();
            // Maps Vaxtor's direction strings "1" and "-1" to readable text. These are the same
            // strings that CustomLpvSearchFilterList sends for Vaxtor.
            var directionTexts = new Dictionary<string, string>
            {
                {"1", "Moving closer" },
                {"-1", "Moving away" }
            };
            var listFilterValueConverter = new ListFilterValueConverter(directionTexts);

            // Key names differ by acap type: the plate is read from "text" for three acaps but
            // from "plate" for Vaxtor, and direction comes from "carMoveDirection" or from
            // "direction".
            return new List<AcapDefinition>
            {
                new AcapDefinition(AcapType.Alpv, topicPrefix + "ALPV.AllPlates", new List<IAcapFilterDefinition>
                {
                    new ExtendedAcapFilterDefinition(SearchFilterType.LicensePlate, "text", null),
                }),
                new AcapDefinition(AcapType.FfGroup, topicPrefix + "LPR", new List<IAcapFilterDefinition>
                {
                    new ExtendedAcapFilterDefinition(SearchFilterType.LicensePlate, "text", null)
                }),
                new AcapDefinition(AcapType.FfGroupCammra, topicPrefix + "VMMCR", new List<IAcapFilterDefinition>
                {
                    new ExtendedAcapFilterDefinition(SearchFilterType.LicensePlate, "text", null),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Country, "country", null),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Color, "car_color", sentenceCaseValue),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Brand, "car_brand", sentenceCaseValue),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Model, "car_model",sentenceCaseValue),
                    new ExtendedAcapFilterDefinition(SearchFilterType.VehicleType, "car_type",sentenceCaseValue),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Direction, "carMoveDirection", sentenceCaseValue)
                }),
                new AcapDefinition(AcapType.Vaxtor, topicPrefix + "Analysis/ALPRv2", new List<IAcapFilterDefinition>
                {
                    new ExtendedAcapFilterDefinition(SearchFilterType.LicensePlate, "plate", null),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Country, "country", null),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Direction, "direction", listFilterValueConverter)
                })
            };
        }
    }
}
