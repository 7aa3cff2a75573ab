/*
 * Gives XML shapes for a notification event in the wsn/b-2 namespace: an Event root holding one
 * NotificationMessage, whose Message stays a raw XElement next to its Topic string.
 */
using System.Xml.Serialization;
using System.Xml.Linq;

namespace Telvonex.OptimizerCommon.Metadata.Events
{
    [XmlRoot("Event", Namespace = "http://docs.oasis-open.org/wsn/b-2")]
    public class Event
    {
        public NotificationMessage NotificationMessage { get; set; }
    }

    [XmlRoot("NotificationMessage", Namespace = "http://docs.oasis-open.org/wsn/b-2")]
    public class NotificationMessage
    {
        public XElement Message { get; set; }
        public string Topic { get; set; }
    }
}
