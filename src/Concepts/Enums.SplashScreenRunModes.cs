/*
 * Splash screen modes, numbered 0 to 2 in order.
 */
namespace VelveNix.BusinessLogic.Concepts
{
    public enum SplashScreenRunModes
    {
        DisplayAbout = 0,
        DisplayStartup = 1,
        DisplayStartupAndUpdate = 2
    }
}
