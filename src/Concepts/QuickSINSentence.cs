namespace VelveNix.BusinessLogic.Concepts
{
    /// <summary>
    /// One QuickSIN sentence: five keywords, each true when the patient repeated it correctly.
    /// </summary>
    public class QuickSINSentence
    {
        private bool[] _keywords = new bool[5];

        public bool[] Keywords
        {
            get { return _keywords; }
        }
    }
}
