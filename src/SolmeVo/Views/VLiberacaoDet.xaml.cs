/*
 * Shows its page bound to the VMLiberacaoDet the caller passes in.
 */
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VLiberacaoDet : ContentPage
{
    public VLiberacaoDet(VMLiberacaoDet viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
