/*
 * Hearing conditions as integer codes, with user slots from 21.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum HiCondition
    {
        Unknown = 0,
        NoCondition = 1,
        UnAided = 2,
        Aided1 = 3,
        Aided2 = 4,
        User1 = 21,
        User2 = 22,
        User3 = 23
    }
}
