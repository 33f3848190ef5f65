/*
 * Shows a page whose XAML bindings read from a view model instance it creates for itself.
 */
using SolmeVo.ViewsModel;
namespace SolmeVo.Views;

public partial class VInformacao : ContentPage
{
    private VMInformacao VMInformacao = new VMInformacao();
    public VInformacao()
	{
		InitializeComponent();
        BindingContext = VMInformacao;
    }
}
