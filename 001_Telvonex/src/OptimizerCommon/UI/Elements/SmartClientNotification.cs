using System;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// One message in the client's message bar. Each instance has its own id, so showing again updates the same
    /// message, and progress reported through IProgress updates the message last shown.
    /// </summary>
    internal class SmartClientNotification : IDisposable, IProgress<double>
    {
        private readonly Guid id = Guid.NewGuid();
        private SmartClientMessageData messageData;

        /// <param name="owner">The search definition or toolbar instance that shows the message</param>
        public SmartClientNotification(object owner)
        {
            SmartClientMessages.ButtonClicked += SmartClientMessages_ButtonClicked;
        }

        /// <summary>
        /// Occurs when the user presses the button of this message
        /// </summary>
        public event EventHandler OnButtonClicked;

        public void Show(string message, SmartClientMessageDataType type)
        {
            Show(message, type, null);
        }

        public void Show(string message, SmartClientMessageDataType type, string buttonText)
        {
            messageData = new SmartClientMessageData { Id = id, Text = message, MessageType = type, ButtonText = buttonText };
            SmartClientMessages.Show(messageData);
        }

        public void Hide()
        {
            messageData = null;
            SmartClientMessages.Hide(id);
        }

        /// <summary>
        /// Shows the progress on the message last shown; without one shown there is nothing to update.
        /// </summary>
        public void Report(double value)
        {
            SmartClientMessageData data = messageData;
            if (data == null)
                return;
            data.Progress = value;
            SmartClientMessages.Show(data);
        }

        public void Dispose()
        {
            SmartClientMessages.ButtonClicked -= SmartClientMessages_ButtonClicked;
            Hide();
        }

        private void SmartClientMessages_ButtonClicked(object sender, Guid messageId)
        {
            if (messageId == id)
                OnButtonClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
