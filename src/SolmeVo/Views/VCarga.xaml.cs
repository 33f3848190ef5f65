/*
 * Shows its page bound to the VMCarga the caller passes in.
 */
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VCarga : ContentPage
{
    public VCarga(VMCarga viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
