/*
 * Contract for reading audiogram data from a BlobReader through three separate parse methods.
 */
namespace VelveNix.BusinessLogic.Interfaces
{
    public interface ISerializeAbstractAudiogram
    {
        void ParseMeasCond(BlobReader br);
        void Parse(BlobReader br);
        void ParseAudioPointCurve(BlobReader br);
    }
}
