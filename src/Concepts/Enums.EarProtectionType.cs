/*
 * Ear protection kinds; EAR_PLUG is 0, so it is the default.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum EarProtectionType
    {
        EAR_PLUG=0,
        EAR_MUFF=1
    }
}
