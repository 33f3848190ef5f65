using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VAgendamentos : ContentPage
{
    /// <summary>
    /// The view model comes from the caller; every binding in the XAML resolves against it.
    /// </summary>
    public VAgendamentos(AgendaCliVm avm)
    {
        InitializeComponent();
        // Set after InitializeComponent so bindings resolve against the view model.
        BindingContext = avm;
    }
}
