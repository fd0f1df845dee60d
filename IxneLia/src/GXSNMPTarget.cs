namespace IxneLia
{
    using System.Drawing;
    using System.Xml.Serialization;

    /// <summary>
    /// One SNMP reading: the OID to read and the column name it is stored under.
    /// </summary>
    public class GXSNMPTarget
    {
        /// <summary>
        /// OID to read.
        /// </summary>
        public string OID
        {
            get;
            set;
        }

        /// <summary>
        /// Name of the target.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Color to use if multiple OIDs are defined.
        /// </summary>
        [XmlIgnore]
        public Color Color
        {
            get;
            set;
        }
    }
}
