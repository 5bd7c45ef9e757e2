/*
 * Display theme, with Light fixed at 0 and Dark at 1.
 */
namespace SolsaVex.AppLogic
{
    public enum Theme
    {
        Light = 0,
        Dark = 1
    }
}
