/*
 * Drives the login screen. Enviar looks up the entered CPF through SLogin. Depending on the
 * reply's Device, Cadastrado, Validado, Assinado and Id fields, it either saves the person in
 * Preferences and replaces the app's main page, or changes the message flags the view binds to. A
 * "sys" reply takes two calls: the first only sets Colaborador, and the second sends Cpf and Senha
 * to LogarUserInterno. Preferences act as shared state: Entrar and CriarAcesso save Cpf, and
 * ResetarAcesso and Suporte read it back. Suporte checks a typed phone number and e-mails a
 * support request through SArquivo.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MauiOrdens.Models;
using MauiOrdens.Services;
using SolmeVo.Models;
using SolmeVo.Services;
using SolmeVo.Views;
using SolmeVo.ViewsWeb;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Windows.Input;

namespace SolmeVo.ViewsModel;
public partial class VMLogin : ObservableObject
{
    /// <summary>
    /// True only while the internal password login is waiting for its reply. Set before
    /// LogarUserInterno and cleared on success, on a failed login and in the catch block.
    /// </summary>
    [ObservableProperty]
    bool _refreshBtn;
    /// <summary>
    /// Text shown together with Msg. It is set only for the offline case and the empty-CPF case.
    /// </summary>
    [ObservableProperty]

    string _msgErro;
    [ObservableProperty]

    bool _btnActive;
    [ObservableProperty]

    bool _msgCadastro;
    [ObservableProperty]

    bool _msgToken;

    [ObservableProperty]

    bool _msgCriarToken;
    [ObservableProperty]

    bool _msg;

    [ObservableProperty]

    bool _msgSuporte;

    /// <summary>
    /// Once true, the next Enviar that gets a "sys" reply goes on to the password login instead of
    /// only setting this flag.
    /// </summary>
    [ObservableProperty]
    bool _colaborador;
    [ObservableProperty]

    string _cpf;
    [ObservableProperty]

    string _senha;

    /// <summary>
    /// These service instances live as long as the view model and are shared by Enviar and the
    /// commands.
    /// </summary>
    SLogin SLogin = new();
    SCadastro SCadastro = new();
    SArquivo SArquivo = new ();
    /// <summary>
    /// The button starts enabled and the refresh indicator starts hidden.
    /// </summary>
    public VMLogin()
    {
        BtnActive = true;
        RefreshBtn = false;
    }
    /// <summary>
    /// Any exception from the services, from Preferences or from reading the reply ends in the
    /// catch block, which shows the support panel. The finally block re-enables the button on every
    /// exit, early returns included.
    /// </summary>
    public async Task Enviar()
    {
        try
        {
            if (!string.IsNullOrEmpty(Cpf))
            {
                // Checked before any network call. The return below still passes through finally,
                // so the button stays usable.
                if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)

                {
                    MsgCadastro = false;
                    MsgSuporte = false;
                    MsgToken = false;
                    MsgCriarToken = false;
                    Msg = true;

                    MsgErro = "Sem conexão de internet!";
                    return;
                    
                }
                // Disabled for the length of the request. The finally block turns it back on.
                BtnActive = false;
                // "Codigo" holds the token saved by an earlier driver login or reset. If none has
                // been saved, "0" is sent.
                string Token = Preferences.Default.Get("Codigo", "0");
                // Location permission is requested only when not already granted. The result is
                // not checked, so login goes ahead either way.
                if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
                    await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

                var retJson = await SLogin.Logar(Cpf,Token);
                
                if (retJson != null)
                {
                    // A "sys" device value sends the CPF down the internal-user path, which asks
                    // for a password.
                    if (retJson[0].Device == "sys")
                    {
                        if (Colaborador == true)
                        {
                            Msg = false;
                            MsgCriarToken = false;
                            MsgSuporte = false;
                            MsgToken = false;
                            MsgCadastro = false; ;
                            RefreshBtn = true;
                            // Cpf is sent as the username and Senha as the password.
                            var login = new PessoaLogin()
                            {
                                Username = Cpf,
                                Password = Senha,
                                Token = Constantes.apiCodAuth,

                            };
                            var retornologin = await SLogin.LogarUserInterno(login);
                            // Success requires a non-null reply whose loginMsg is exactly
                            // "LoginOk". Anything else shows the wrong-password alert.
                            if (retornologin != null && retornologin.loginMsg == "LoginOk")
                            {


                                // Null fields are replaced with placeholder strings, so each key
                                // always gets a value.
                                Preferences.Default.Set("Nome", retornologin.fullName == null ? "Vazio" : retornologin.fullName);
                                Preferences.Default.Set("Cpf", retornologin.username == null ? "00000000000" : retornologin.username);
                                Preferences.Default.Set("Celular", retornologin.phone == null ? "00000000000" : retornologin.phone);
                                // The person id comes from the tax-ID lookup (retJson), not from
                                // the password login reply.
                                Preferences.Default.Set("PessoaId", retJson[0].Id);
                                Preferences.Default.Set("TipoUser", "COLABORADOR");
                                RefreshBtn = false;
                                // Replaces the whole navigation root, so the login page is not
                                // left behind on a back stack.
                                Application.Current.MainPage = new VShell();


                            }
                            else
                            {
                                // RefreshBtn is cleared only after the alert is closed.
                                await Application.Current.MainPage.DisplayAlert("Atenção", "Login ou senha incorreto. Tente novamente!", "Ok"); RefreshBtn = false;

                            }

                        }
                        else
                        {
                            // First pass for an internal user: all messages are hidden and
                            // Colaborador is set. The user must submit again to reach the password
                            // login.
                            Colaborador = true;

                            Msg = false; MsgCriarToken = false; MsgSuporte = false; MsgToken = false; MsgCadastro = false;



                        }
                    }
                    else
                    {
                        // An unregistered person is recognised only when Cadastrado is false and
                        // Nome is exactly this text. Any other Nome goes on to the Id checks.
                        if (retJson[0].Cadastrado == false && retJson[0].Nome == "Não cadastrado.")
                        {
                            Msg = false; MsgCriarToken = false; Colaborador = false; MsgSuporte = false; MsgToken = false; MsgCadastro = true;

                        }
                        else
                        {
                            // Both -1 and 0 show the token message and return early. The finally
                            // block still re-enables the button.
                            if (retJson[0].Id == -1)
                            {
                                Msg = false; Colaborador = false; MsgCadastro = false; MsgSuporte = false; MsgCriarToken = false;
                                MsgToken = true;
                                return;
                            }
                            else
                            {
                                if (retJson[0].Id == 0)
                                {
                                    Msg = false; Colaborador = false; MsgCadastro = false; MsgSuporte = false; MsgCriarToken = false;
                                    MsgToken = true;
                                    return;
                                }

                                // Registered, validated and signed: a full driver login. The
                                // person is stored and the app opens the shell.
                                if (retJson[0].Cadastrado == true && retJson[0].Validado == true && retJson[0].Assinado == true)
                                {

                                    Preferences.Default.Set("Nome", retJson[0].Nome);
                                    Preferences.Default.Set("Cpf", retJson[0].CnpjCpf);
                                    Preferences.Default.Set("Celular", retJson[0].Celular);
                                    Preferences.Default.Set("PessoaId", retJson[0].Id);
                                    Preferences.Default.Set("TipoUser", "MOTORISTA");
                                    // The (bool) cast throws on a null Validado. The catch block
                                    // then shows the support panel.
                                    Preferences.Default.Set("Validado", (bool)retJson[0].Validado);
                                    Preferences.Default.Set("Cadastrado", retJson[0].Cadastrado);
                                    Preferences.Default.Set("Codigo", retJson[0].Token);
                                    // DeviceId is reset to 0 on every driver login path.
                                    Preferences.Default.Set("DeviceId", 0);
                                    Application.Current.MainPage = new VShell();


                                }
                                else
                                {
                                    // Validado.Value throws if Validado is null. That case is
                                    // caught the same way as the cast above.
                                    if (retJson[0].Cadastrado == true && retJson[0].Validado.Value == false && retJson[0].Assinado == true)
                                    {
                                        // Registered and signed but not validated: the same keys
                                        // are stored as in a full login. The reply is then handed
                                        // to the VAutenticacao page instead of the shell.
                                        Preferences.Default.Set("Nome", retJson[0].Nome);
                                        Preferences.Default.Set("Cpf", retJson[0].CnpjCpf);
                                        Preferences.Default.Set("Celular", retJson[0].Celular);
                                        Preferences.Default.Set("PessoaId", retJson[0].Id);
                                        Preferences.Default.Set("TipoUser", "MOTORISTA");
                                        Preferences.Default.Set("Validado", (bool)retJson[0].Validado);
                                        Preferences.Default.Set("Cadastrado", retJson[0].Cadastrado);
                                        Preferences.Default.Set("Codigo", retJson[0].Token);
                                        Preferences.Default.Set("DeviceId", 0);
                                        Application.Current.MainPage = new VAutenticacao(retJson[0]);

                                    }
                                    else
                                    {
                                        // Registered but neither validated nor signed shows the
                                        // create-token message. Other combinations, such as
                                        // Validado true with Assinado false, match no branch and
                                        // leave the flags as they were.
                                        if (retJson[0].Cadastrado == true && retJson[0].Validado == false && retJson[0].Assinado == false)
                                        {
                                            Msg = false; MsgCadastro = false; MsgSuporte = false; Colaborador = false; MsgToken = false;

                                            MsgCriarToken = true; ;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A null reply from Logar shows the support panel.
                    Msg = false; MsgCadastro = false; MsgCriarToken = false; MsgToken = false; Colaborador = false; MsgSuporte = true;
                }



            }
            else
            {
                // Empty CPF: only the generic message is shown, with this text, and no network
                // call is made.
                MsgSuporte = false; MsgCadastro = false; MsgCriarToken = false; MsgToken = false; Colaborador = false;
                Msg = true;
                MsgErro = "Por favor, digite seu CPF!";
            }
        }
        catch (Exception e)
        {
            // Every error shows the support panel. BtnActive set here is overridden by the finally
            // block.
            Msg = false; MsgCadastro = false; MsgCriarToken = false; MsgToken = false; BtnActive = false; Colaborador = false; RefreshBtn = false;
            MsgSuporte = true;
        }
        finally
        {
            BtnActive = true;

        }
    }

    /// <summary>
    /// The typed Cpf is saved, raw, before Enviar runs. ResetarAcesso and Suporte can then read it
    /// even when the login fails.
    /// </summary>
    [RelayCommand]
    public async void Entrar()
    {
       Preferences.Default.Set("Cpf",Cpf);
        await Enviar();

    }

    /// <summary>
    /// Each get returns a new Command that swaps the main page for the registration page.
    /// </summary>
    public ICommand Cadastrar
    {
        get
        {
            return new Command(() =>
            {
                Application.Current.MainPage = new VCadastro();
            });
        }
    }
    public ICommand CriarAcesso
    {
        get
        {
            return new Command(() =>
            {



                // Cpf is saved first so the page opened next can read it from Preferences.
                Preferences.Default.Set("Cpf", Cpf);
                Application.Current.MainPage = new VWPrivacidade();
                


            });
        }

    }
    /// <summary>
    /// Holds the same three fields that Enviar fills on PessoaLogin.
    /// </summary>
    internal class Auth
    {
        public string? Username { get; set; }
        public string? Password { get; set; }
        public string? Token { get; set; }
    }
    public ICommand ResetarAcesso
    {
        get
        {
            return new Command(async () =>
            {
                // Nothing happens unless the user answers "Sim".
                bool confirm = await Application.Current.MainPage.DisplayAlert("Atenção", "Deseja remover o acesso do dispositivo conectado?", "Sim", "Não");
                if (confirm)
                {
                    try
                    {
                        // Uses the CPF saved by Entrar or CriarAcesso. If neither has run, the
                        // value is empty.
                        var pessoaCpf = Preferences.Default.Get("Cpf", "");
                        var ret = await SLogin.Resetar(pessoaCpf);
                        // A non-null reply stores the person with the same keys as a driver login,
                        // then opens VAutenticacao with that reply.
                        if(ret != null)
                        {
                            Preferences.Default.Set("Nome", ret.Nome);
                            Preferences.Default.Set("Cpf", ret.CnpjCpf);
                            Preferences.Default.Set("Celular", ret.Celular);
                            Preferences.Default.Set("TipoUser", "MOTORISTA");
                            Preferences.Default.Set("PessoaId", ret.Id);
                            // Validado.Value throws when Validado is null. The catch below then
                            // shows the support panel.
                            Preferences.Default.Set("Validado", ret.Validado.Value);
                            Preferences.Default.Set("Cadastrado", ret.Cadastrado);
                            Preferences.Default.Set("Codigo", ret.Token);
                            Preferences.Default.Set("DeviceId", 0);
                            Application.Current.MainPage = new VAutenticacao(ret);
                            
                        }
                        else
                        {
                            // A null reply from Resetar shows the support panel without leaving
                            // the page.
                            Msg = false; MsgCadastro = false; MsgCriarToken = false; MsgToken = false; MsgSuporte = true; Colaborador = false;
                        }

                    }
                    catch (Exception e)
		            {
                        Msg = false; MsgCadastro = false; MsgCriarToken = false; MsgToken = false; Colaborador = false; MsgSuporte = true;

                    }
                }
            });
        }
    }
    public ICommand Suporte
    {
        get
        {
            return new Command(async () =>
            {
                try
                {
                    // The prompt returns null when cancelled. That case, and an empty entry, end
                    // the command with no alert.
                    var ret = await Application.Current.MainPage.DisplayPromptAsync("Celular", "Digite seu celular com o DDD para entrarmos em contato.", "Enviar", "Cancelar", null, -1, Keyboard.Telephone, "");
                    if (string.IsNullOrEmpty(ret))
                        return;
                    // Dots, commas and parentheses are refused outright. Spaces and hyphens are
                    // allowed and stripped later.
                    if (ret.Contains(".") || ret.Contains(",") || ret.Contains("(") || ret.Contains(")"))
                    {
                        await Application.Current.MainPage.DisplayAlert("Atenção", "Digite apenas números!", "Ok");
                        return;
                    }
                    // Spaces and hyphens are left out of the count, so "11 9999-999", with 11
                    // characters but only 9 digits, is refused.
                    if (ret.Replace(" ", "").Replace("-", "").Length < 10)
                    {
                        await Application.Current.MainPage.DisplayAlert("Atenção", "Seu número deve conter no mínimo 10 dígitos contando com o DDD!", "Ok");
                        return;
                    }


                    // Any other non-digit character makes Convert.ToUInt64 throw, which leads to
                    // the error alert in the catch block.
                    var novocel = Convert.ToUInt64(ret.Replace(" ", "").Replace("(", "").Replace(")", "").Replace("-",""));
                    // Convert.ToUInt64 throws on an empty string, so a missing Cpf preference ends
                    // in the error alert. A missing Celular gives 0, since the e-mail does not use it.
                    var cpfmoto = Convert.ToUInt64(Preferences.Default.Get("Cpf", "").Replace(" ","").Replace("-","").Replace(".",""));
                    ulong.TryParse(Preferences.Default.Get("Celular", "").Replace(" ", "").Replace("(", "").Replace(")", "").Replace("-", ""), out var celmoto);

                    // The zero placeholders put back a leading zero lost in the numeric
                    // conversion. For example, "01234567890" parses to 1234567890 and is formatted
                    // as "012.345.678-90".
                    string cpf = cpfmoto.ToString(@"000\.000\.000\-00");
                    // The twelve placeholders pad from the left. For example, 11987654321 becomes
                    // "(011) 9 8765-4321".
                    string celular = celmoto.ToString(@"(000)\ 0 0000\-0000");

                    // The recipient address is looked up through SArquivo by key rather than
                    // written into the code.
                    var destemail1 = new Destinatario { 
                        Nome = $"Suporte App Motorista", 
                        Email = await SArquivo.GetEmailSuporteByChave("email_suporte_solmevo") 
                    };
                    

                    var email = new EmailMesage
                    {

                        Remetente = $"noreply@transportadora.example",

                        Assunto = $"Suporte App Motorista (Pessoa Token)",
                        Mensagem = $"Motorista portador do CPF {cpf}, não conseguiu resetar seu acesso em {DateTime.Now.ToString("dd MMMM yyyy 'às' HH:mm")}, pois seu contato está incorreto!\n" +
                        $"Entrar em contato através do número {novocel}.",
                        Destinatarios = new List<Destinatario>() { destemail1 }
                    };

                    // The result is used only to pick between the success alert and the failure
                    // alert.
                    bool emailEnviado = await SArquivo.EnviarArquivo(email);

                    if (emailEnviado == true)
                    {
                        await Application.Current.MainPage.DisplayAlert("Sucesso", $"Sua solicitação foi enviada com sucesso!\n" +
                            $"Em alguns minutos, alguem de nossa equipe entrará em contato!", "Ok");
                        // The login page is reloaded whether or not the e-mail was sent.
                        Application.Current.MainPage = new VLogin();
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Erro", $"Não foi possível enviar sua solicitação!\n" +
                            $"Tente novamente mais tarde.", "Ok");
                        Application.Current.MainPage = new VLogin();
                    }


                }
                catch (Exception e)
                {

                    // Parsing and sending errors both end the same way as a failed send: the error
                    // alert, then a fresh login page.
                    await Application.Current.MainPage.DisplayAlert("Erro", $"Não foi possível enviar sua solicitação!\n" +
                            $"Tente novamente mais tarde.", "Ok");
                    Application.Current.MainPage = new VLogin();
                }
            });
        }
    }
}
