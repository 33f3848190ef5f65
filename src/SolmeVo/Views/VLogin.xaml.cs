/*
 * Login page bound to a VMLogin that, on every appearance, copies its message fields and the saved
 * Cpf into that view model.
 */
using CommunityToolkit.Maui.Alerts;
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VLogin : ContentPage
{
	VMLogin Vml;
	public string _msgErro {get;set;}
	public bool _msgToken {get;set;}
	public bool _msg {get;set;}
	public VLogin()
	{
		InitializeComponent();

		BindingContext = Vml = new VMLogin();
	}
	protected override void OnAppearing()
	{
		// Copying here rather than in the constructor lets values set on the page after creation
		// reach the view model.
		Vml.MsgErro = _msgErro;
        Vml.MsgToken = _msgToken;
        Vml.Msg = _msg;
		// Yields an empty string when no Cpf preference has been saved.
		Vml.Cpf = Preferences.Default.Get<string>("Cpf", "");
    }
}
