namespace Telvonex.ApplicationTracking.Client.BusinessObjects.General
{
    /// <summary>
    /// A call extension, the part of a call's remote URI after "VMS_CALL:".
    /// </summary>
    public class CallExtension
    {
        public string Extension { get; set; }
    }
}
