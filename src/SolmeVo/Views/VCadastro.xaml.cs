/*
 * Shows its page bound to a VMCadastro it creates itself.
 */
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VCadastro : ContentPage
{
    public VCadastro()
    {
        InitializeComponent();
        BindingContext = new VMCadastro();
    }
}
