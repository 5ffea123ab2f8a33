/*
 * Event message that carries one FileInfo, set at construction and settable afterwards.
 */
using Calrofen.OutlookPlugin.ClientApi;

namespace Calrofen.OutlookPlugin.Integration
{
    public class FileListSelectionChangedEvent
    {
        public FileListSelectionChangedEvent(FileInfo fi)
        {
            FileInfo = fi;
        }
        public FileInfo FileInfo { get; set; }
    }
}
