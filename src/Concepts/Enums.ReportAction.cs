/*
 * Report actions as integer codes, numbered 0 to 5 in order.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum ReportAction
    {
        Preview = 0,
        Print = 1,
        PrintNoDialog = 2,
        Export = 3,
        Design = 4,
        ExportTIFF=5
    }
}
