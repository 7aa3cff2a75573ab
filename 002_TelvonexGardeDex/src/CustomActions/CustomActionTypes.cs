/*
 * Defines the type strings that custom actions carry in their Type property.
 */
using System.ComponentModel;

namespace Telvonex.GardeDex.CustomActions
{
    [Localizable(false)]
    internal class CustomActionTypes
    {
        public static readonly string TriggerEvent = "TriggerEvent";
        public static readonly string DefaultDoorAccessAction = "DefaultDoorAccessAction";
    }
}
