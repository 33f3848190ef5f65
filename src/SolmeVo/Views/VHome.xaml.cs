/*
 * Page that binds to one view model and calls its GetWebView each time the page appears.
 */
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VHome : ContentPage
{
    VMHome viewModel = new VMHome();
    public VHome()
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        // Runs on every appearance, not just the first.
        viewModel.GetWebView();
        base.OnAppearing();
    }
}
