namespace BaseLibrary
{
    /// <summary>
    /// The splash screen that Login names (beside System.Windows.SplashScreen); no member of it is
    /// used.
    /// </summary>
    public class SplashScreen
    {
    }
}
