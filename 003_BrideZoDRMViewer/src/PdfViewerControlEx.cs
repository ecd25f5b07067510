namespace BrideZo_DRM_Viewer
{
    /// <summary>The viewer control of BrideZo's reader, shared with this viewer.</summary>
    public class PdfViewerControlEx : BrideZo.Viewer.PdfViewerControlEx
    {
    }
}
