/*
 * Holds saved window layouts for the call popup and call history windows.
 */
namespace Telvonex.GardeDex.Background
{
    public class WindowPositionConfig
    {
        public WindowPositionConfig()
        {
            // Both start as non-null configs marked not initiated.
            CallPopup = new WindowConfig() { Initiated = false };
            CallHistory = new WindowConfig() { Initiated = false };
        }

        #region Properties

        public WindowConfig CallPopup { get; set; }
        public WindowConfig CallHistory { get; set; }

        #endregion Properties
    }
}
