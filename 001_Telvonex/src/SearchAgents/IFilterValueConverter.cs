/*
 * Converts a filter value string into another string form.
 */
namespace Telvonex.SearchAgents
{
    public interface IFilterValueConverter
    {
        string GetValue(string value);
    }
}
