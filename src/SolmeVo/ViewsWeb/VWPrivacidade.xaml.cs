/*
 * A privacy-terms page whose checkbox decides both actions: going back to login needs it
 * unchecked, and proceeding needs it checked. Proceeding sends the stored CPF to the privacy
 * service. A returned record is copied into preferences before the authentication page opens. When
 * the service returns null, the user is asked for a phone number, which is checked and sent by
 * email to a support address before going back to login. The activi and box controls are shown
 * together as a busy overlay during waits.
 */
using SolmeVo.Models;
using SolmeVo.Services;
using SolmeVo.Views;
using System.Collections.Generic;

namespace SolmeVo.ViewsWeb;
public partial class VWPrivacidade : ContentPage
{
    SPrivacidade Sprivacidade = new SPrivacidade();
    SArquivo SArquivo = new SArquivo();

    public VWPrivacidade()
    {
        InitializeComponent();

        // The overlay stays hidden until Autenticacao starts a request.
        activi.IsVisible = false;
        box.IsVisible = false;
    }

    private async void Voltar(object sender, EventArgs e)
    {
        // Once the terms are accepted, the checkbox must be cleared before the login page can be
        // reopened.
        if (!check.IsChecked)
        {
            Application.Current.MainPage = new VLogin();
        }
        else
        {
            await DisplayAlert("Atenção", "Para retornar a página de login, dermarque o checkbox!", "Ok");
        }
    }
    /// <summary>
    /// Msg is shown only when the service returns data, and Cpf is only sent to the service; the
    /// support email later re-reads the CPF from preferences.
    /// </summary>
    private async void Autenticacao(string Msg, string Cpf)
    {
        activi.IsVisible = true;
        box.IsVisible = true;

        List<MauiOrdens.Models.UsuarioInfo> retJson = await Sprivacidade.Privacidade(Cpf);

        if (retJson != null)
        {
            // Only the first record of the list is used. Its CnpjCpf replaces the stored Cpf, and
            // DeviceId is set to 0.
            Preferences.Default.Set("Nome", retJson[0].Nome);
            Preferences.Default.Set("Cpf", retJson[0].CnpjCpf);
            Preferences.Default.Set("Celular", retJson[0].Celular);
            Preferences.Default.Set("PessoaId", retJson[0].Id);
            Preferences.Default.Set("Validado", retJson[0].Validado.Value);
            Preferences.Default.Set("Cadastrado", retJson[0].Cadastrado);
            Preferences.Default.Set("Codigo", retJson[0].Token);
            Preferences.Default.Set("DeviceId", 0);

            // The overlay stays up while the success alert is awaited and is hidden just before
            // the page is replaced.
            await DisplayAlert("Concluido", Msg, "Ok");
            activi.IsVisible = false;
            box.IsVisible = false;
            Application.Current.MainPage = new VAutenticacao(retJson[0]);
        }
        else
        {
            try
            {
                activi.IsVisible = false;
                box.IsVisible = false;

                // Cancel and empty input both end at the next check, which returns with no email
                // sent and leaves the page open.
                string novocel = await Application.Current.MainPage.DisplayPromptAsync("Erro",
                                                                                        "Não foi possível liberar o acesso! Digite seu celular com o DDD para entrarmos em contato.",
                                                                                        keyboard: Keyboard.Telephone,
                                                                                        accept: "Enviar",
                                                                                        cancel: "Cancelar");
                if (string.IsNullOrEmpty(novocel))
                    return;

                // Dots, commas and parentheses end the request here, before the length check.
                if (novocel.Contains(".") || novocel.Contains(",") || novocel.Contains("(") || novocel.Contains(")"))
                {
                    await Application.Current.MainPage.DisplayAlert("Atenção", "Digite apenas números!", "Ok");
                    return;
                }

                // Spaces and hyphens are left out of the count, so "11 9999-999", with 11
                // characters but only 9 digits, is refused.
                if (novocel.Replace(" ", "").Replace("-", "").Length < 10)
                {
                    await Application.Current.MainPage.DisplayAlert("Atenção", "Seu número deve conter no mínimo 10 dígitos contando com o DDD!", "Ok");
                    return;
                }

                // Only digits should remain, so "11 99999-9999" becomes "11999999999" before
                // conversion.
                novocel = novocel.Replace(" ", "").Replace("(", "").Replace(")", "").Replace("-", "");

                // Letters or other symbols make this throw; the catch hides the overlay and shows
                // the error.
                ulong cel = Convert.ToUInt64(novocel);

                // The stored CPF loses its dots, hyphens and spaces and is parsed as a number. An
                // empty value throws, and the catch below handles it. The mask then pads to 11
                // digits, so "012.345.678-90" parses to 1234567890 and is formatted back as
                // "012.345.678-90".
                ulong cpfNumero = Convert.ToUInt64(Preferences.Default.Get("Cpf", "").Replace(" ", "").Replace("-", "").Replace(".", ""));
                string cpfFormatado = cpfNumero.ToString(@"000\.000\.000\-00");

                // The recipient address is looked up by key before the message is built. The date
                // uses the current culture's month name.
                EmailMesage email = new EmailMesage()
                {
                    Remetente = "noreply@empresa.example",
                    Destinatarios = new() { new() { Nome = "Suporte App Motorista (Pessoa Token)", Email = await SArquivo.GetEmailSuporteByChave("email_suporte_solmevo") } },
                    Assunto = "Suporte App Motorista (Pessoa Token)",
                    Mensagem = $"Motorista portador do CPF {cpfFormatado}, não conseguiu gerar pessoa token em {DateTime.Now:dd MMMM yyyy 'às' HH:mm}, pois seu contato está incorreto!\n" +
                    $"Entrar em contato através do número {cel}."
                };

                activi.IsVisible = true;
                box.IsVisible = true;


                // Whether the send succeeds or fails, the user sees an alert and the login page
                // replaces this one.
                if (await SArquivo.EnviarArquivo(email))
                {
                    await Application.Current.MainPage.DisplayAlert("Sucesso", "Sua solicitação foi enviada com sucesso!\nEm alguns minutos, alguem de nossa equipe entrará em contato!", "Ok");
                    Application.Current.MainPage = new VLogin();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Erro", "Não foi possível enviar sua solicitação!\nTente novamente mais tarde.", "Ok");
                    Application.Current.MainPage = new VLogin();
                }

                activi.IsVisible = false;
                box.IsVisible = false;
            }
            catch (Exception ex)
            {
                activi.IsVisible = false;
                box.IsVisible = false;
                await Application.Current.MainPage.DisplayAlert("Atenção", "Erro: " + ex.Message, "Ok");
            }
        }
    }

    /// <summary>
    /// Autenticacao is called without await, so this handler returns while the request is still
    /// running.
    /// </summary>
    private async void Prosseguir(object sender, EventArgs e)
    {
        if (check.IsChecked)
        {
            string cpf = Preferences.Default.Get("Cpf", "");
            string msg = "Você liberou seu acesso, agora pode entrar normalmente!";
            Autenticacao(msg, cpf);
        }
        else
        {
            await DisplayAlert("Atenção", "Para prosseguir, você precisa aceitar os termos!", "Ok");
        }
    }
}
