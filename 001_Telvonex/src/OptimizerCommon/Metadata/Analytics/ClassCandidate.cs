/*
 * A classification guess for an object: a type, written as a Type element, and a likelihood.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class ClassCandidate
    {
        /// <summary>
        /// XmlSerializer needs this constructor; it defaults the type to Other.
        /// </summary>
        public ClassCandidate() : this(ClassType.Other)
        {
        }

        public ClassCandidate(ClassType type)
        {
            ClassType = type;
        }

        [XmlElement("Type")]
        public ClassType ClassType
        {
            get; set;
        }

        public float Likelihood { get; set; }
    }
}
