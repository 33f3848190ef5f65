using SolmeVo.Views;

namespace SolmeVo;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
        // VStart checks the saved session and replaces itself with the right page.
        MainPage = new VStart();
    }
}
