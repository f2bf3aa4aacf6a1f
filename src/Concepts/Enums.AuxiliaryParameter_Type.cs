/*
 * Integer codes naming kinds of auxiliary speech material, with 0 as unknown and 1 meaning none is
 * used.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum AuxiliaryParameter_Type
    {
        Unknown = 0,
        NoAuxiliaryParameter = 1,
        MonoSyllabicWords = 2,
        MultiSyllabicWords = 3,
        DichticWords = 4,
        Freiburger = 5,
        Reim = 6,
        Numerals = 7,
        SpondaicWords = 8,
        ConversationalSpeech = 9,
        PhoneticallyBalanced = 10,
        SentenceMaterial = 11,
        BodyParts = 12,
        /// <summary>
        /// User entries start at 21, which leaves 13 to 20 unassigned.
        /// </summary>
        User1 = 21,
        User2 = 22,
        User3 = 23
    }
}
