/*
 * Lists the object classes that analytics metadata can carry; each XmlEnum name fixes the text
 * used for that value when it is read from or written to XML.
 */
using System.Xml.Serialization;

#pragma warning disable CS1591
namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public enum ClassType
    {
        /// <summary>
        /// None has no XmlEnum attribute, so XML serialization uses its member name.
        /// </summary>
        None = 0,
        [XmlEnum(Name = "Animal")]
        Animal = 1,
        [XmlEnum(Name = "Face")]
        Face = 2,
        [XmlEnum(Name = "Human")]
        Human = 3,
        [System.ComponentModel.Description("Vehicle")]
        // Bad spelling by accident in the metadata producers.
        [XmlEnum(Name = "Vehical")]
        Vehical = 4,
        [XmlEnum(Name = "Vehicle")]
        Vehicle = 5,
        [XmlEnum(Name = "Other")]
        Other = 6,
    }
}
