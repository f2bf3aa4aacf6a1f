/*
 * Audio point kinds with explicit, widely spaced integer values.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum AudioPointType
    {
        Init = 0,
        TonePoint = 2,
        SISIPoint = 8,
        WeberPoint =42
    }
}
