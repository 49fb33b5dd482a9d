using System.IO;
using System.Windows;
using System.Windows.Documents;

namespace GPSTrackerConfigurator
{
    /// <summary>
    /// Saves and loads a rich text document as bytes, as the commands store their descriptions.
    /// </summary>
    public static class FlowDocumentExtensions
    {
        public static byte[] ToArray(this FlowDocument document)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new TextRange(document.ContentStart, document.ContentEnd).Save(stream, DataFormats.XamlPackage);
                return stream.ToArray();
            }
        }

        public static void FromArray(this FlowDocument document, byte[] array)
        {
            using (MemoryStream stream = new MemoryStream(array))
            {
                new TextRange(document.ContentStart, document.ContentEnd).Load(stream, DataFormats.XamlPackage);
            }
        }
    }
}
