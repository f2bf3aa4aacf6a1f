namespace VelveNix.BusinessLogic.Attributes
{
    /// <summary>
    /// The speech material a speech audiogram was measured with: its two-digit id, stored in the
    /// session's private blob, and its number of channels (1 or 2).
    /// </summary>
    public class SpeechMaterialObject
    {
        private int _speechMaterialID;
        private int _channels = 1;

        public int SpeechMaterialID
        {
            get { return _speechMaterialID; }
            set { _speechMaterialID = value; }
        }

        public int Channels
        {
            get { return _channels; }
            set { _channels = value; }
        }
    }
}
