/*
 * Tympanogram result types; Unknown is 0, the default value.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum TympanogramResult
    {
        Unknown = 0,
        Type_A = 1,
        Type_AD = 2,
        Type_AS = 3,
        Type_B = 4,
        Type_C = 5,
        Type_D = 6,
        Type_E = 7
    }
}
