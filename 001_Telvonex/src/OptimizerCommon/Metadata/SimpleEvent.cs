/*
 * Reads an ONVIF-schema Message into its Source, Key and Data lists of name/value items, its
 * UtcTime timestamp and its property operation, and renders it as short display text. Topic is not
 * read from the XML, so it must be set before ToString runs, because the regex there needs a
 * non-null string. Each SimpleItem prints as Name=Value, and long values are shortened.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata
{
    [XmlRoot("Message", Namespace = "http://www.onvif.org/ver10/schema")]
    public class SimpleEvent
    {
        [XmlElement("Source")]
        public SimpleItemList Source { get; set; }
        [XmlElement("Key")]
        public SimpleItemList Key { get; set; }
        [XmlElement("Data")]
        public SimpleItemList Data { get; set; }

        /// <summary>
        /// Not part of the XML, so it stays null after deserialization until it is assigned.
        /// </summary>
        [XmlIgnore]
        public string Topic { get; set; }

        [XmlAttribute("UtcTime")]
        public DateTime Timestamp { get; set; }
        [XmlAttribute("PropertyOperation")]
        public string PropertyOperation { get; set; }

        /// <summary>
        /// Builds the topic line by removing every prefix that ends in a colon, so
        /// tns1:Device/tnsaxis:Temp becomes Device/Temp. It then appends each item of Source, Key
        /// and Data in that order, each followed by "; ", and skips lists that are null.
        /// </summary>
        public override string ToString()
        {
            // Strip away namespace and remove prefix (exampe tnsaxis:CameraApplicationPlatform)
            var result = Regex.Replace(Topic, @"[^/:]+:", string.Empty) + "\n";

            if (Source != null)
            {
                foreach (var item in Source.Items)
                {
                    result += (item + "; ");
                } 
            }
            if (Key != null)
            {
                foreach (var item in Key.Items)
                {
                    result += (item + "; ");
                }
            }
            if (Data != null)
            {
                foreach (var item in Data.Items)
                {
                    result += (item + "; ");
                }
            }
            return result;
        }
    }

    public class SimpleItem
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Value")]
        public string Value { get; set; }

        private readonly int maxTextDisplayLength = 72;

        public override string ToString()
        {
            // A value longer than 72 characters is cut to its first 69 and given "...", so a
            // 100-character value shows as 72 characters. Value must be non-null here.
            if (Value.Length > maxTextDisplayLength)
                return Name + "=" + Value.Substring(0, maxTextDisplayLength - 3) + "...";

            return Name + "=" + Value;
        }
    }

    public class SimpleItemList
    {
        [XmlElement("SimpleItem", typeof(SimpleItem))]
        public List<SimpleItem> Items { get; set; }
    }
}
