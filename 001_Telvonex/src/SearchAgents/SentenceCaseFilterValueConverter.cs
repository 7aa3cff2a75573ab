namespace Telvonex.SearchAgents
{
    /// <summary>
    /// Shows a metadata value in sentence case, for example "dark blue" as "Dark blue".
    /// </summary>
    public class SentenceCaseFilterValueConverter : IFilterValueConverter
    {
        public string GetValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return char.ToUpper(value[0]) + value.Substring(1).ToLower();
        }
    }
}
