/*
 * Measurement units as integer codes; Unknown is 0, the default.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum Unit
    { Unknown = 0,
        CubicCentiMetre_100 = 1,
        MilliLitre_100 = 2,
        Milli_mho = 3,
        Degree_3600 = 4,
        Deka_Pascal = 5
    }
}
