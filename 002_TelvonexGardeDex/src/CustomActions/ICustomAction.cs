using System.Threading.Tasks;

namespace Telvonex.GardeDex.CustomActions
{
    /// <summary>
    /// A button of the call window that runs an action, for example triggering a user-defined event.
    /// </summary>
    public interface ICustomAction
    {
        string Id { get; }

        string Type { get; }

        string DisplayName { get; }

        Task TriggerAsync();
    }
}
