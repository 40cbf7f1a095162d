// Stand-in for SolidWorks' interop assemblies SolidWorks.Interop.swconst and
// SolidWorks.Interop.swpublished: only the constants and the interface that the add-in uses.
namespace SolidWorks.Interop.swconst
{
    public enum swDocumentTypes_e
    {
        swDocPART = 1,
        swDocASSEMBLY = 2
    }

    public enum swBodyType_e
    {
        swAllBodies = -1
    }
}

namespace SolidWorks.Interop.swpublished
{
    /// <summary>
    /// The interface by which the host starts and stops an add-in.
    /// </summary>
    public interface ISwAddin
    {
        bool ConnectToSW(object ThisSW, int Cookie);
        bool DisconnectFromSW();
    }
}
