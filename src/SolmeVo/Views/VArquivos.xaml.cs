/*
 * Shows its page bound to the VMArquivos the caller passes in.
 */
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VArquivos : ContentPage
{
    public VArquivos(VMArquivos viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
