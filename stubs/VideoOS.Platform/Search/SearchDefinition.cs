// Stand-in for the host SDK (not the real SDK): one search of a search agent, run by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VideoOS.Platform.Search.Errors;

namespace VideoOS.Platform.Search
{
    /// <summary>
    /// Passed on by the host to the search agent; holds nothing the agents read.
    /// </summary>
    public class SearchScope
    {
    }

    public enum SearchSortOrder
    {
        StartTimeAscending,
        StartTimeDescending,
        EndTimeAscending,
        EndTimeDescending,
    }

    public class SearchInput
    {
        public SearchInput(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items)
        {
            SessionId = sessionId;
            From = from;
            To = to;
            Items = items?.ToList() ?? new List<Item>();
        }

        public Guid SessionId { get; }

        public DateTime From { get; }

        public DateTime To { get; }

        public IEnumerable<Item> Items { get; }

        public SearchSortOrder SortOrder { get; set; }
    }

    public class SearchResultsReadyEventArgs : EventArgs
    {
        internal SearchResultsReadyEventArgs(Guid sessionId, IReadOnlyList<SearchResultData> results)
        {
            SessionId = sessionId;
            Results = results;
        }

        public Guid SessionId { get; }

        public IReadOnlyList<SearchResultData> Results { get; }
    }

    public class SearchErrorEventArgs : EventArgs
    {
        internal SearchErrorEventArgs(Guid sessionId, CustomSearchError error)
        {
            SessionId = sessionId;
            Error = error;
        }

        public Guid SessionId { get; }

        public CustomSearchError Error { get; }
    }

    /// <summary>
    /// One search definition; the host calls StartSearch, which runs Search(SearchInput, ...) on the calling thread.
    /// </summary>
    public abstract class SearchDefinition
    {
        // Set while one Search overload forwards to the other, so that a subclass whose override calls
        // back into the base ends there instead of looping.
        private bool forwarding;

        protected SearchDefinition(SearchScope searchScope)
        {
            SearchScope = searchScope;
        }

        public SearchScope SearchScope { get; }

        /// <summary>
        /// The filter values of the search: the host sets them before StartSearch.
        /// </summary>
        public SearchCriteria SearchCriteria { get; } = new SearchCriteria();

        /// <summary>
        /// To the host: results of a session (raised on the searching thread).
        /// </summary>
        public event EventHandler<SearchResultsReadyEventArgs> SearchResultsReady;

        /// <summary>
        /// To the host: an error or warning of a session.
        /// </summary>
        public event EventHandler<SearchErrorEventArgs> ErrorOccurred;

        /// <summary>
        /// The host: runs the search and returns when it is done or cancelled.
        /// </summary>
        public void StartSearch(SearchInput searchInput, CancellationToken cancellationToken)
        {
            Search(searchInput, cancellationToken);
        }

        /// <summary>
        /// The host: the search is closed; no more events reach the host.
        /// </summary>
        public virtual void Close()
        {
            SearchResultsReady = null;
            ErrorOccurred = null;
        }

        /// <summary>
        /// The older form of a search: by default it runs Search(SearchInput, ...).
        /// </summary>
        protected virtual void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken)
        {
            if (forwarding)
            {
                return;
            }

            forwarding = true;
            try
            {
                Search(new SearchInput(sessionId, from, to, items), cancellationToken);
            }
            finally
            {
                forwarding = false;
            }
        }

        /// <summary>
        /// By default it runs the older form Search(Guid, DateTime, DateTime, IEnumerable&lt;Item&gt;, ...).
        /// </summary>
        protected virtual void Search(SearchInput searchInput, CancellationToken cancellationToken)
        {
            if (forwarding)
            {
                return;
            }

            forwarding = true;
            try
            {
                Search(searchInput.SessionId, searchInput.From, searchInput.To, searchInput.Items, cancellationToken);
            }
            finally
            {
                forwarding = false;
            }
        }

        protected void FireSearchResultsReadyEvent(Guid sessionId, IEnumerable<SearchResultData> results)
        {
            SearchResultsReady?.Invoke(this, new SearchResultsReadyEventArgs(sessionId, results.ToList()));
        }

        protected void FireErrorOccurredEvent(Guid sessionId, CustomSearchError error)
        {
            ErrorOccurred?.Invoke(this, new SearchErrorEventArgs(sessionId, error));
        }
    }
}
