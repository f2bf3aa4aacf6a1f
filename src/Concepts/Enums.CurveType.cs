/*
 * Curve kinds as integer codes, in unaided and aided groups.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum CurveType
    {
        NoCurve = 0,
        HL_UnAided = 1,
        MCL_UnAided =2,
        UCL_UnAided =3,
        HL_Aided = 4,
        MCL_Aided = 5,
        UCL_Aided = 6,
        /// <summary>
        /// Values 7 to 12 repeat the unaided-then-aided pattern of values 1 to 6.
        /// </summary>
        WR1_UnAided=7,
        WR2_UnAided=8,
        WR3_UnAided=9,
        WR1_Aided=10,
        WR2_Aided=11,
        WR3_Aided=12,
        User1 = 21,
        User2 = 22,
        User3 = 23
    }
}
