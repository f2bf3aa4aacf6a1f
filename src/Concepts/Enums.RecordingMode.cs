/*
 * Recording modes; Unknown is 0, the default value.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum RecordingMode
    {
        Unknown = 0,
        Compensated = 1,
        Non_compensated = 2
    }
}
