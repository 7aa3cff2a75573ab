/*
 * Extension method that maps a lock state to resource text: Locked and Open get their own strings,
 * and any other value gets the unknown text.
 */
using Telvonex.GardeDex.Properties;

namespace Telvonex.GardeDex.Vapix
{
    internal static class LockStatesDescription
    {
        public static string AsDisplayString(this LockStates state)
        {
            return state switch
            {
                LockStates.Locked => Resources.LockStateLocked,
                LockStates.Open => Resources.LockStateOpen,
                _ => Resources.LockStateUnknown
            };
        }
    }
}
