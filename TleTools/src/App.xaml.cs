namespace TleTools {
    public partial class App : System.Windows.Application {
    }
}
