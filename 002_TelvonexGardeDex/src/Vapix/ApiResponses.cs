/*
 * Fixed response strings for call direction and call state reason, kept out of localization by the
 * attribute.
 */
namespace Telvonex.GardeDex.Vapix
{
    [System.ComponentModel.Localizable(false)]
    internal class ApiResponses
    {
        public static string CallDirectionIncoming => "Incoming";
        public static string CallDirectionOutgoing => "Outgoing";
        public static string CallStateReasonFailed => "Failed";
        public static string CallStateReasonNoAnswer => "NoAnswer";
    }
}
