using System.Xml.Serialization;

namespace Telvonex.GardeDex.Background
{
    /// <summary>
    /// XML-serializable window layout holding location, size and maximized flag, each written as a
    /// same-named attribute. Initiated is a separate flag that WindowPositionConfig sets to false
    /// on new instances.
    /// </summary>
    public class WindowConfig
    {
        #region Properties

        [XmlAttribute("Initiated")]
        public bool Initiated { get; set; }

        [XmlAttribute("LocationX")]
        public int LocationX { get; set; }

        [XmlAttribute("LocationY")]
        public int LocationY { get; set; }

        [XmlAttribute("Maximized")]
        public bool Maximized { get; set; }

        [XmlAttribute("SizeX")]
        public int SizeX { get; set; }

        [XmlAttribute("SizeY")]
        public int SizeY { get; set; }

        #endregion Properties
    }
}
