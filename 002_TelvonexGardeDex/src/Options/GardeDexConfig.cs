/*
 * Holds the plugin settings as plain properties that XmlSerializer maps onto attributes and
 * repeated child elements of one config element.
 */
using System;
using System.Collections.Generic;
using Telvonex.ApplicationTracking.Client.BusinessObjects.General;
using VideoOS.Platform;
using System.Xml.Serialization;

namespace Telvonex.GardeDex.Options
{
    /// <summary>
    /// Will be serialized to XML
    /// </summary>
public class GardeDexConfig
  {
    [XmlAttribute("EnableShowDifferentAccessTimes")]
    public bool EnableShowDifferentAccessTimes { get; set; }

    /// <summary>
    /// The XML name differs from the property name, so renaming either breaks reading of saved
    /// files.
    /// </summary>
    [XmlAttribute("EnablePopup")]
    public bool EnablePluginPopup { get; set; } = true;

    /// <summary>
    /// XmlSerializer runs the initializers before setting only the attributes it finds, so a file
    /// without this attribute leaves it true.
    /// </summary>
    [XmlAttribute("AutoCloseOnDecline")]
    public bool EnableAutoCloseOnDecline { get; set; } = true;

    [XmlAttribute("ShowCallHistoryButton")]
    public bool ShowCallHistoryButton { get; set; } = true;

    [XmlAttribute("AccessTimeValue")]
    public int AccessTimeValue { get; set; } = 7;

    [XmlAttribute("ExtendedAccessDoorTimeVariable")]
    public int ExtendedAccessTimeValue { get; set; } = 30;

    /// <summary>
    /// With no wrapper element, each list item becomes its own CallExtensionFilter element under
    /// the config element.
    /// </summary>
    [XmlElement("CallExtensionFilter")]
    public List<CallExtension> CallExtensionFilters { get; set; } = new List<CallExtension>();

    [XmlAttribute("ShouldLoopRingtone")]
    public bool LoopRingtone { get; set; }

    /// <summary>
    /// When this is null, XmlSerializer writes no attribute for it.
    /// </summary>
    [XmlAttribute("CallSoundLocation")]
    public String CallSoundLocation { get; set; }

    [XmlAttribute("EnablePushToTalk")]
    public bool EnablePushToTalk { get; set; }
  }
}
