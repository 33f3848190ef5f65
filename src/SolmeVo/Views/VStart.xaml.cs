using MauiOrdens.Services;
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VStart : ContentPage
{
    private readonly VMStart vmStart;
    public VStart()
    {
        InitializeComponent();
        // Criar uma instância da ViewModel
        BindingContext = vmStart = new VMStart();
        // Instanciar a classe de conectividade passando a página atual
        var Conectividade = new Conectividade(this);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    /// <summary>
    /// The handler is async void because event handlers must return void. It runs on Loaded, after
    /// the constructor has assigned vmStart.
    /// </summary>
    private async void ContentPage_Loaded(object sender, EventArgs e)
    { 
        await vmStart.ChecarSessao();
    }
}
