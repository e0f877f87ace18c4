using System.Xml;

namespace SWFTools
{
    /// <summary>
    /// A record that describes its fields as an XML document for the dump.
    /// </summary>
    public interface IReportInfo
    {
        XmlDocument GetInfo();
    }
}
