namespace VelveNix.BusinessLogic.Concepts
{
    /// <summary>
    /// One QuickSIN list as presented: six sentences on one material list.
    /// </summary>
    public class QuickSINList
    {
        private QuickSINMaterialList _qsMaterialList;
        private bool _practice;
        private QuickSINSentence[] _quickSINSentences = new QuickSINSentence[6];

        public QuickSINList(QuickSINMaterialList materialList)
        {
            _qsMaterialList = materialList;
            for (int i = 0; i < _quickSINSentences.Length; i++)
            {
                _quickSINSentences[i] = new QuickSINSentence();
            }
        }

        public QuickSINMaterialList QSMaterialList
        {
            get { return _qsMaterialList; }
        }

        public bool Practice
        {
            get { return _practice; }
            set { _practice = value; }
        }

        public QuickSINSentence[] QuickSINSentences
        {
            get { return _quickSINSentences; }
        }

        /// <summary>
        /// "List " + list number + " ", so a list on an empty material list reads "List  ", the
        /// placeholder that AudioSession drops.
        /// </summary>
        public string FriendlyName
        {
            get { return "List " + _qsMaterialList.Listnumber + " "; }
        }

        /// <summary>
        /// The QuickSIN score: 25.5 minus the number of keywords repeated correctly in the six
        /// sentences.
        /// </summary>
        public float SNRLoss
        {
            get
            {
                int correct = 0;
                foreach (QuickSINSentence sentence in _quickSINSentences)
                {
                    foreach (bool keyword in sentence.Keywords)
                    {
                        if (keyword)
                            correct++;
                    }
                }
                return 25.5f - correct;
            }
        }
    }
}
