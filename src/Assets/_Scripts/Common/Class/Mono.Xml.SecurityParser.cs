/*
 * Builds a SecurityElement tree from XML text by way of XmlDocument. LoadXml parses the text and
 * converts the document element recursively, and ToXml returns that root. ToXml gives null before
 * any load, and the previous root after a failed one. Parse errors are rethrown as
 * SmallXmlParserException with the message, line and position.
 */
using System.Security;
using System.Xml;

namespace Mono.Xml
{
    /// <summary>
    /// Parses an XML text into a SecurityElement tree (SecurityElement.FromString is not available on .NET).
    /// </summary>
    public class SecurityParser
    {
        private SecurityElement root;

        public void LoadXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException e)
            {
                throw new SmallXmlParserException(e.Message, e.LineNumber, e.LinePosition);
            }
            root = ToElement(doc.DocumentElement);
        }

        public SecurityElement ToXml()
        {
            return root;
        }

        private static SecurityElement ToElement(XmlElement node)
        {
            SecurityElement element = new SecurityElement(node.Name);
            foreach (XmlAttribute attribute in node.Attributes)
            {
                // SecurityElement throws on attribute values or text that contain raw markup
                // characters such as < or &, so both are escaped before they are stored.
                element.AddAttribute(attribute.Name, SecurityElement.Escape(attribute.Value));
            }
            bool hasChild = false;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlElement)
                {
                    element.AddChild(ToElement((XmlElement)child));
                    hasChild = true;
                }
            }
            // Text is kept only on elements that have no child elements. On mixed content the
            // children are kept and the text is dropped. Comments and other non-element nodes
            // never become children.
            if (!hasChild && node.InnerText.Length > 0)
            {
                element.Text = SecurityElement.Escape(node.InnerText);
            }
            return element;
        }
    }
}
