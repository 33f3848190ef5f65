/*
 * Exposes the logged-in user's stored profile for display and runs two flows: logout and account
 * cancellation. The constructor reads name, CPF, phone, id and user type from Preferences and
 * formats them. Sair and CancelarConta both end by clearing Preferences and replacing the main
 * page with VLogin. Account cancellation first checks the typed CPF against the stored one, then
 * calls SInformacao.CancelarConta with Id.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SolmeVo.Services;
using SolmeVo.Views;
using System.Windows.Input;

namespace SolmeVo.ViewsModel;

public partial class VMInformacao : ObservableObject
{
	SInformacao SInformacao = new();
	public VMInformacao()
	{
        try
        {
			// Assigned first, so it keeps its value even when a later parse throws and the catch
			// resets the other fields.
			Ano = "Versão 1.3.2 | Campo Forte © " + DateTime.Now.Year;
			Nome = Preferences.Default.Get("Nome", "");
			// Strips spaces, dots and dashes, parses the digits and reformats them, e.g.
			// "123.456.789-09" becomes 12345678909 and prints as "123.456.789-09". An empty or
			// non-numeric value throws and lands in the catch.
			Cpf = Convert.ToUInt64(Preferences.Default.Get("Cpf", "").Replace(" ", "").Replace("-", "").Replace(".", "")).ToString(@"000\.000\.000\-00");
			// The mask holds twelve digit places, so an eleven-digit number is zero-padded:
			// 65999998888 prints as "(065) 9 9999-8888".
			Celular = Convert.ToUInt64(Preferences.Default.Get("Celular", "").Replace(" ", "").Replace("(", "").Replace(")", "").Replace("-", "")).ToString(@"(000)\ 0 0000\-0000");
			Id = Preferences.Default.Get("PessoaId", 0);
			TipoUser = Preferences.Default.Get("TipoUser", String.Empty);
            if (TipoUser == "MOTORISTA")
            {
                Cancelar = true;
            }
            else Cancelar = false;

        }
		catch (Exception)
		{
			Id = 0;
			TipoUser = String.Empty;
			Celular = String.Empty;
			Cpf = String.Empty;
			Nome = String.Empty;
        }
	}
	[ObservableProperty]
	string nome;
	[ObservableProperty]
	string cpf;
	[ObservableProperty]
	string celular;
	[ObservableProperty]
	int id;
	[ObservableProperty]
	string tipoUser;
	[ObservableProperty]
	string ano;
	[ObservableProperty]
	bool frameBtn;
	[ObservableProperty]
	bool imageCancelar;
	[ObservableProperty]
	bool cancelar;

	public ICommand Sair{
        get => new Command(async () =>
        {
            // FrameBtn stays false while the confirmation is open and returns to true whether or
            // not the user leaves.
            FrameBtn = false;
			if (await Application.Current.MainPage.DisplayAlert("Atenção!", "Você deseja sair ?", "Sim", "Não"))
			{
				// Removes every stored value, including the profile the constructor reads, before
				// returning to login.
				Preferences.Clear();
				Application.Current.MainPage = new VLogin();
			}
			FrameBtn = true;
        });
    }
    public ICommand CancelarConta{
        get => new Command(async () =>
        {
            ImageCancelar = false;
            if (await Application.Current.MainPage.DisplayAlert("Cancelamento de Conta!", "Você deseja cancelar sua conta ?", "Sim", "Não"))
            {
				String cpfDigitado = "";

				cpfDigitado = await Application.Current.MainPage.DisplayPromptAsync("CPF", "Digite seu cpf:",
					"OK", "Cancel",
					null, 11, Keyboard.Telephone, "");
				String cpfOk = Preferences.Default.Get("Cpf", "");
                // Repeats while the input is empty or differs from the raw stored Cpf string
                // rather than the formatted property. The text "sair", whether typed or set when
                // the user declines a retry, ends the loop without cancelling.
                while (cpfDigitado == "" || cpfDigitado != cpfOk && cpfDigitado != "sair")
                {
                    if (await Application.Current.MainPage.DisplayAlert("Atenção", "Cpf digitado não coincide com o que está logado, tentar novamente?", "Sim", "Não"))
                    {
						cpfDigitado = await Application.Current.MainPage.DisplayPromptAsync("CPF", "Digite seu cpf:",
							"OK", "Cancel",
							null, 11, Keyboard.Telephone, "");
                    }
                    else cpfDigitado = "sair";
                }
                if(cpfDigitado != "sair")
                {
                    if (await Application.Current.MainPage.DisplayAlert("Confirmar Cancelamento", "Não é possível reverter essa operação! Deseja confirmar?", "Sim", "Não"))
                    {
                        // Only a true result from the service clears Preferences and returns to
                        // login; false leaves the session as it was.
                        if (await SInformacao.CancelarConta(Id))
                        {
                            await Application.Current.MainPage.DisplayAlert("Atenção", "Conta cancelada com sucesso!", "Ok");
                            Preferences.Clear();
                            Application.Current.MainPage = new VLogin();
                        }
                        else await Application.Current.MainPage.DisplayAlert("Erro", "Processo cancelado! Sua conta ainda continuará ativa.", "Ok");
                    }
                    else await Application.Current.MainPage.DisplayAlert("Aviso", "Processo cancelado! Sua conta ainda continuará ativa.", "Ok");
                }
            }
			ImageCancelar = true;
        });
    }
}
