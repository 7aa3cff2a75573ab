using System;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A filter option whose search value differs from its description.
    /// </summary>
    public class StringFilterOption : FilterOption
    {
        public StringFilterOption(Guid id, string description, string value) : base(id, description)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
