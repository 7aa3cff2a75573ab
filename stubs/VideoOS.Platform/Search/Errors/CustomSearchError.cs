// Stand-in for the host SDK (not the real SDK): errors and warnings a search reports to the host.
namespace VideoOS.Platform.Search.Errors
{
    public enum SearchErrorType
    {
        Error,
        Warning,
    }

    public class CustomSearchError
    {
        public SearchErrorType ErrorType { get; set; }

        public string Message { get; set; }
    }
}
