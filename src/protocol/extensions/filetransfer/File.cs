using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.extensions.filetransfer
{
    /// <summary>
    /// The file of a stream initiation file transfer.
    /// </summary>
    public class File : Element
    {
        public File()
        {
            this.TagName = "file";
            this.Namespace = Uri.SI_FILE_TRANSFER;
        }
    }
}
