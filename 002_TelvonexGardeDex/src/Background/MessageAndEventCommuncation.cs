/*
 * Bundles a VideoOS MessageCommunication with a separate event communicator so both travel as one
 * object; the parameterless constructor leaves both null until the internal setters assign them.
 */
namespace Telvonex.GardeDex.Background
{
    public class MessageAndEventCommuncation
    {
        public MessageAndEventCommuncation()
        {
        }

        public MessageAndEventCommuncation(VideoOS.Platform.Messaging.MessageCommunication messageCommunication, object eventCommunicator)
        {
            MessageCommunication = messageCommunication;
            EventCommunicator = eventCommunicator;
        }

        #region Properties

        /// <summary>
        /// Typed as object, so any reader must cast it to whatever type was stored.
        /// </summary>
        internal object EventCommunicator { get; set; }
        internal VideoOS.Platform.Messaging.MessageCommunication MessageCommunication { get; set; }

        #endregion Properties
    }
}
