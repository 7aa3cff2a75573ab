using System;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// An immutable choice shown in a selection filter. Its Id identifies the option, and
    /// Description is the text shown for it.
    /// </summary>
    public class FilterOption
    {
        public FilterOption(Guid id, string description)
        {
            Id = id;
            Description = description;
        }

        /// <summary>
        /// Id to identify the filter option
        /// </summary>
        public Guid Id { get; private set; }
        /// <summary>
        /// Description of the filter option
        /// </summary>
        public string Description { get; private set; }
    }
}
