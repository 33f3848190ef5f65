/*
 * Sets IsRunning on a private VMShell to true while the shell is visible and false when hidden.
 */
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;
public partial class VShell : Shell
{
    VMShell vmShell = new VMShell();
    public VShell()
    {
        InitializeComponent();
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The flag is set before VerificarValidade is called, so that call already sees it true.
        vmShell.IsRunning = true;
        vmShell.VerificarValidade();
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        vmShell.IsRunning = false;
    }
}
