namespace VelveNix.BusinessLogic.Concepts
{
    /// <summary>
    /// The material of one QuickSIN list: its list number and its track on the medium.
    /// </summary>
    public class QuickSINMaterialList
    {
        private string _listnumber = "";
        private short _trackID;

        public string Listnumber
        {
            get { return _listnumber; }
            set { _listnumber = value; }
        }

        public short TrackID
        {
            get { return _trackID; }
            set { _trackID = value; }
        }
    }
}
