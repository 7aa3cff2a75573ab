// Stand-in for the host SDK (not the real SDK): the client's message bar and user-defined events.
using System;

namespace VideoOS.Platform.Messaging
{
    public enum SmartClientMessageDataType
    {
        Normal,
        Warning,
        Error,
        ClickEnabledNormalBackground,
    }

    public class SmartClientMessageData
    {
        public Guid Id { get; set; }

        public string Text { get; set; }

        public SmartClientMessageDataType MessageType { get; set; }

        public string ButtonText { get; set; }

        public double? Progress { get; set; }
    }

    /// <summary>
    /// Messages of the client's message bar: the host (the receivers of the events) shows them.
    /// </summary>
    public static class SmartClientMessages
    {
        public static event EventHandler<SmartClientMessageData> Shown;

        public static event EventHandler<Guid> Hidden;

        public static event EventHandler<Guid> ButtonClicked;

        /// <summary>
        /// Shows the message; the same Id again updates it.
        /// </summary>
        public static void Show(SmartClientMessageData data)
        {
            Shown?.Invoke(null, data);
        }

        public static void Hide(Guid id)
        {
            Hidden?.Invoke(null, id);
        }

        /// <summary>
        /// The host: the user pressed the button of the message with that Id.
        /// </summary>
        public static void ClickButton(Guid id)
        {
            ButtonClicked?.Invoke(null, id);
        }
    }

    /// <summary>
    /// The host's message channel.
    /// </summary>
    public class MessageCommunication
    {
        /// <summary>
        /// Triggers the user-defined event (an item of kind TriggerEvent): a line with its name goes to the event log.
        /// </summary>
        public static void TriggerUserDefinedEvent(FQID eventId)
        {
            var item = Configuration.Instance.GetItem(eventId.ObjectId, Kind.TriggerEvent)
                ?? throw new MIPException("No user-defined event " + eventId.ObjectId);
            EventLog.Append(item, item.Name);
        }
    }
}
