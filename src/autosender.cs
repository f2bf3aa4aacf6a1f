/*
 * Integer codes 0 to 3; Timer is 0, so it is the default.
 */
namespace VelveNix.BusinessLogic
{
    public enum autosender
    {
        Timer = 0,
        ResponseButton = 1,
        Control = 2,
        NoUsed = 3
    }
}
