
namespace EltaTo.DRADEREX.MediaManager
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : System.Windows.Application
    {
    }
}
