namespace Telvonex.GardeDex.Client.Data
{
    /// <summary>
    /// Errors the simulate call window shows in its banner.
    /// </summary>
    public enum ErrorMessages
    {
        EventServerDown,
    }
}
