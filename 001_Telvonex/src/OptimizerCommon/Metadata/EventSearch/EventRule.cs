/*
 * An EventRule names a topic and two optional sets of conditions. Match accepts an event whose
 * PropertyOperation is not "Initialized", whose topic equals the rule's topic, whose Source list
 * meets every source condition and whose Data list meets every data condition. A null set places
 * no limit on its part.
 */
using System.Collections.Generic;
using System.Linq;


namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    /// <summary>
    /// Represents a rule for evaluating <see cref="SimpleEvent"/>.
    /// </summary>
    internal class EventRule
    {
        string name;
        string eventTopic;

        public EventRule(string name, string eventTopic, IEnumerable<Condition> sourceConditions, IEnumerable<Condition> dataConditions)
        {
            this.name = name;
            this.eventTopic = eventTopic;
            SourceConditions = sourceConditions;
            DataConditions = dataConditions;
        }

        /// <summary>
        /// A rule that matches every event of the topic, whatever its source and data.
        /// </summary>
        public EventRule(string name, string eventTopic) : this(name, eventTopic, null, null)
        {
        }

        public string EventTopic => eventTopic;

        internal IEnumerable<Condition> SourceConditions { get; private set; }

        internal IEnumerable<Condition> DataConditions { get; private set; }

        public bool Match(SimpleEvent simpleEvent)
        {
            if (simpleEvent.PropertyOperation != "Initialized")
            {
                if (simpleEvent.Topic == eventTopic)
                {
                    // All is true on an empty set, so an empty condition list accepts any source,
                    // like null; otherwise it stops at the first condition that fails.
                    if (SourceConditions == null ||
                        SourceConditions.All(s => s.MatchAny(simpleEvent.Source)))
                    {
                        if (DataConditions == null ||
                            DataConditions.All(d => d.MatchAny(simpleEvent.Data)))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The name is used only as the rule's display text.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
