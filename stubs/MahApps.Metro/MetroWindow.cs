// Stand-in for MahApps.Metro's MetroWindow (the MahApps.Metro package is not served here): a plain
// WPF Window that adds nothing, so the program's windows build and show as ordinary windows.
namespace MahApps.Metro.Controls
{
    public class MetroWindow : System.Windows.Window
    {
    }
}
