/*
 * Describes one Acap type: its kind, the event topic its events carry, and its filter definitions;
 * properties are set only by the constructors.
 */
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public class AcapDefinition
    {
        /// <summary>
        /// Copies the fields, so both objects share the same filter list instance.
        /// </summary>
        public AcapDefinition(AcapDefinition acapDefinition)
        {
            AcapType = acapDefinition.AcapType;
            EventTopic = acapDefinition.EventTopic;
            FilterDefinitions = acapDefinition.FilterDefinitions;
        }

        public AcapDefinition(AcapType acapType, string eventTopic, List<IAcapFilterDefinition> filterDefinitions)
        {
            AcapType = acapType;
            EventTopic = eventTopic;
            FilterDefinitions = filterDefinitions;
        }

        public AcapType AcapType { get; }

        public string EventTopic { get; }

        public List<IAcapFilterDefinition> FilterDefinitions { get; }
    }
}
