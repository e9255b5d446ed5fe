/*
 * Splash window that adds only its own markup to the inherited splash-screen behavior.
 */
namespace ElsaFen.View;

public partial class SplashscreenView : CyreNia.View.SplashscreenView
{
    public SplashscreenView()
    {
        InitializeComponent();
    }
    
}
