/*
 * Shows its page bound to a VMServicos it creates itself.
 */
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VServicos : ContentPage
{
    public VServicos()
    {
        InitializeComponent();
        BindingContext = new VMServicos();
    }
}
