namespace VelveNix.BusinessLogic
{
    /// <summary>
    /// The Position_class holds the Position
    /// and size of a GUI object.
    /// </summary>
    public class Position_class
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
