/*
 * Shows its page bound to a VMLiberacao it creates itself.
 */
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VLiberacao : ContentPage
{
    public VLiberacao()
    {
        InitializeComponent();
        BindingContext = new VMLiberacao();
    }
}
