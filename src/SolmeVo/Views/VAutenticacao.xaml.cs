using MauiOrdens.Models;
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VAutenticacao : ContentPage
{
    /// <summary>
    /// The person whose SMS code is checked; the view model reads it when the code is sent.
    /// </summary>
    public VAutenticacao(UsuarioInfo usuarioInfo)
    {
        InitializeComponent();
        BindingContext = new VMAutenticacao { UsuarioInfo = usuarioInfo };
    }
}
