using System;

using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// Base for the plugin's filters. Two filters count as equal when their Ids match, whatever
    /// their other settings.
    /// </summary>
    public abstract class CustomSearchFilter : SearchFilter
    {
        /// <summary>
        /// Defines the kind of the SearchFilter 
        /// </summary>
        public SearchFilterType FilterType { get; set; }
        
        /// <summary>
        /// Indicates if multiple values can be selected in the filter
        /// Multiple reults can be returned in one SearchResult
        /// </summary>
        public bool AllowMultipleValues { get => MultipleValuesAllowed; set => MultipleValuesAllowed = value; }

        public override bool Equals(object obj)
        {
            // Yields false for null or for any object that is not a CustomSearchFilter, because
            // the null Guid? never compares equal to true.
            return (obj is CustomSearchFilter ? ((CustomSearchFilter)obj).Id : (Guid?)null)?.Equals(Id) == true;
        }

        public override int GetHashCode()
        {
            // Hashes the Id alone, the only thing Equals compares, seeded and multiplied with
            // fixed constants.
            int hashCode = 1453363595;
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            return hashCode;
        }
    }
}
