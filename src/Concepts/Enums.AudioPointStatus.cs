/*
 * Status codes for an audio point; the values are sparse, not consecutive.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum AudioPointStatus
    {
        Init = -32767,
        Heard = 1,
        NoResponse= 3,
        DidNotTest=5
    }
}
