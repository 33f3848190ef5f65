/*
 * Binds its page to the given VMDescarga, which also handles SemPeso's Toggled events.
 */
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VDescarga : ContentPage
{
    public VDescarga(VMDescarga viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        SemPeso.Toggled += viewModel.Switch_Toggled;
    }
}
