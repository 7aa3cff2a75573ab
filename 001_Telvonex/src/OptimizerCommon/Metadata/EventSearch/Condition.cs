/*
 * A Condition tests whether a SimpleItemList contains an item whose name is Name and whose value
 * starts with one of the strings in Value, or contains one when PartialMatch is set. Comparison is
 * ordinal, ignoring case when IgnoreCase is set. EventRule requires every one of its conditions to
 * hold.
 */
using System.Collections.Generic;
using System;


namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    /// <summary>
    /// Represents condition that is met if <see cref="Value"/> is found in the <see cref="ItemHolder"/>
    /// </summary>
    internal class Condition
    {
        /// <summary>
        /// Wraps the single value in a one-element list, so both constructors work on the list
        /// form.
        /// </summary>
        public Condition(string name, string value, bool partialMatch = false, bool ignoreCase = false) :
            this(name, new List<string> { value }, partialMatch, ignoreCase)
        {
        }

        public Condition(string name, List<string> valueList, bool partialMatch = false, bool ignoreCase = false)
        {
            Name = name;
            Value = valueList;
            PartialMatch = partialMatch;
            IgnoreCase = ignoreCase;
        }

        public string Name { get; }

        public List<string> Value { get; }

        public bool PartialMatch { get; }

        public bool IgnoreCase { get; }

        public bool MatchAny(SimpleItemList itemHolder)
        {
            // A null holder and an empty Value list both give false.
            if (itemHolder != null)
            {
                foreach (SimpleItem item in itemHolder.Items)
                {
                    // Item names are compared with ==, so exactly and case-sensitively, even when
                    // IgnoreCase is set.
                    if (item.Name == Name)
                    {
                        StringComparison comparisonType = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                        foreach (string val in Value)
                        {
                            int indexOfMatch = item.Value.IndexOf(val, comparisonType);
                            // Index 0 means the item value starts with the candidate: "Motion1"
                            // matches "Motion" without PartialMatch, while "Area Motion" (index 5)
                            // matches only with PartialMatch.
                            if (indexOfMatch == 0)
                            {
                                return true;
                            }
                            else if (PartialMatch && indexOfMatch >= 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
