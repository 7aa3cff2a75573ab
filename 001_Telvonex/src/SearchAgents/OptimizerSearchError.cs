/*
 * Custom search error: built from an exception it is an error with that exception's message; built
 * from a string it is a warning with that text.
 */
using System;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Errors;

namespace Telvonex.SearchAgents
{
    public class OptimizerSearchError : CustomSearchError
    {
        public OptimizerSearchError(Exception ex)
        {
            ErrorType = SearchErrorType.Error;
            Message = ex.Message;
        }

        public OptimizerSearchError(string warning)
        {
            ErrorType = SearchErrorType.Warning;
            Message = warning;
        }
    }
}
