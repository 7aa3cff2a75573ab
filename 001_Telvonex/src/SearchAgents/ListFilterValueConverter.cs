/*
 * Maps filter keys to values through the dictionary given at construction; unknown keys give an
 * empty string.
 */
using System.Collections.Generic;

namespace Telvonex.SearchAgents
{
    public class ListFilterValueConverter : IFilterValueConverter
    {
        public ListFilterValueConverter(Dictionary<string, string> valueList)
        {
            // Kept by reference, so the caller's later changes show here.
            this.valueList = valueList;
        }

        public string GetValue(string key)
        {
            if (valueList.ContainsKey(key))
            {
                return valueList[key];
            }

            return string.Empty;
        }

        private Dictionary<string, string> valueList;
    }
}
