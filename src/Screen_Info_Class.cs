namespace VelveNix.BusinessLogic
{
    /// <summary>
    /// the Screen Info Class holds information
    /// about a Screen.
    /// Such information as Zoom Level, Width, Height.
    /// </summary>
    public class Screen_Info_Class
    {
        /// <summary>
        /// Defaults give an unzoomed 800 by 600 screen until real values are assigned.
        /// </summary>
        public double Zoom { get; set; } = 1.0;
        public double Width { get; set; } = 800;
        public double Height { get; set; } = 600;
    }
}
