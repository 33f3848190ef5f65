/*
 * View model for a code-check screen. Each assignment to Codigo runs TextChangedCommand, which
 * swaps the send and back buttons once six characters are typed. Enviar copies the fields of
 * UsuarioInfo, including Id, and then calls Validar. Validar asks SAutenticacao to check the code
 * and opens VShell on success. Reenviar asks for a new SMS and runs a 30-second countdown, driving
 * the Sms, Actv and Count flags the view binds to. Suporte builds a support email from Preferences
 * values and sends it through SArquivo. UsuarioInfo must be assigned before Enviar, Voltar or
 * Reenviar run.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SolmeVo.Models;
using SolmeVo.Services;
using SolmeVo.Views;
using System.Windows.Input;

namespace SolmeVo.ViewsModel
{
    public partial class VMAutenticacao : ObservableObject
    {
        [ObservableProperty]
        string? _msgErro;

        [ObservableProperty]
        string? _msgEnvio;

        [ObservableProperty]
        bool _refreshBtn;

        /// <summary>
        /// Starts true so the back button is available before any code is typed.
        /// </summary>
        [ObservableProperty]
        bool _btnVoltar = true;

        [ObservableProperty]
        string? _contador;

        [ObservableProperty]
        bool _msg;

        [ObservableProperty]
        bool _btnEnviar;

        [ObservableProperty]
        string? _nome;

        [ObservableProperty]
        string? _cpf;

        [ObservableProperty]
        int _id;

        [ObservableProperty]
        bool _acesso;

        [ObservableProperty]
        bool _actv;

        [ObservableProperty]
        bool _cadastrado;

        /// <summary>
        /// Starts true so the resend option shows until a resend is in progress or counting down.
        /// </summary>
        [ObservableProperty]
        bool _sms = true;

        [ObservableProperty]
        bool _count;

        [ObservableProperty]
        string? _celular;

        [ObservableProperty]
        string? _celMascarado;

        [ObservableProperty]
        string? _deviceId;

        /// <summary>
        /// Seconds left in the resend countdown. Reenviar sets it to 30 and UpdateCounterAsync
        /// decrements it, mirroring it into Contador.
        /// </summary>
        int count = 0;

        [ObservableProperty]
        MauiOrdens.Models.UsuarioInfo _usuarioInfo;

        SAutenticacao SAutenticacao = new SAutenticacao();
        SArquivo SArquivo = new SArquivo();

        string? _codigo;
        /// <summary>
        /// The setter updates button state on every assignment, including the reassignment inside
        /// Enviar.
        /// </summary>
        public string? Codigo
        {
            get => _codigo;
            set
            {
                _codigo = value;
                TextChangedCommand.Execute(value);
            }
        }

        public ICommand TextChangedCommand { get; private set; }

        public VMAutenticacao()
        {
            // Created in the constructor so the Codigo setter always has a command to execute.
            TextChangedCommand = new Command<string>(Codigo_TextChanged);
        }

        /// <summary>
        /// SAutenticacao.Validar returns null on failure, "true" for a correct code and any other
        /// string for a wrong code. While the call runs, send is disabled and back is enabled;
        /// afterwards they are flipped, even after navigating to VShell.
        /// </summary>
        public async Task Validar()
        {
            Msg = false;
            BtnEnviar = false;
            BtnVoltar = true;

            // Id must already hold UsuarioInfo.Id, which Enviar copies just before calling this
            // method.
            var resultado = await SAutenticacao.Validar(Id, Codigo);

            if (resultado != null)
            {
                if (resultado == "true")
                {
                    Application.Current.MainPage = new VShell();
                }
                else
                {
                    Msg = true;
                    MsgErro = "Código inválido, por favor digite o código correto!";
                }
            }
            else
            {
                Msg = true;
                MsgErro = "Erro! Entre em contato com suporte.";
            }

            BtnEnviar = true;
            BtnVoltar = false;
        }

        /// <summary>
        /// Decrements before showing, so from 30 Contador reads 29, 28 … 0, with one second of
        /// delay after each value, about 30 seconds in all. The loop stops when the text is "0",
        /// and the resend option then returns.
        /// </summary>
        private async Task UpdateCounterAsync()
        {
            do
            {
                count--;
                Contador = count.ToString();
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
            while (Contador != "0");

            Count = false;
            Actv = false;
            Sms = true;
        }

        [RelayCommand]
        public async void Enviar()
        {
            // An empty or null code does nothing, so Validar is never called without input.
            if (!string.IsNullOrEmpty(Codigo))
            {
                Cpf = UsuarioInfo.CnpjCpf;
                Codigo = Codigo;
                Celular = UsuarioInfo.Celular;
                Nome = UsuarioInfo.Nome;
                Id = UsuarioInfo.Id;
                // Validado is nullable, and .Value throws InvalidOperationException when it has no
                // value.
                Acesso = UsuarioInfo.Validado.Value;
                DeviceId = UsuarioInfo.Device;
                Cadastrado = UsuarioInfo.Cadastrado;

                await Validar();
            }
        }

        [RelayCommand]
        public void Voltar()
        {
            // Saves the CPF under the "Cpf" key, the same key Suporte later reads, before
            // returning to VLogin.
            Preferences.Default.Set("Cpf", UsuarioInfo.CnpjCpf);
            Application.Current.MainPage = new VLogin();
        }

        public ICommand Suporte
        {
            get
            {
                // The getter builds a new Command on every access.
                return new Command(async () =>
                {
                    try
                    {
                        var tel = await Application.Current.MainPage.DisplayPromptAsync("Celular", "Digite seu celular com o DDD para entrarmos em contato.", "Enviar", "Cancelar", null, -1, Keyboard.Telephone, "");
                        
                        if (string.IsNullOrEmpty(tel))
                        {
                            return;
                        }
                        // Punctuation is rejected here, before the length check.
                        if (tel.Contains(".") || tel.Contains(",") || tel.Contains("(") || tel.Contains(")"))
                        {
                            await Application.Current.MainPage.DisplayAlert("Atenção", "Digite apenas números!", "Ok");
                            return;
                        }
                        // Spaces and hyphens are left out of the count, so only digits make the
                        // 10-digit minimum.
                        if (tel.Replace(" ", "").Replace("-", "").Length < 10)
                        {
                            await Application.Current.MainPage.DisplayAlert("Atenção", "Seu número deve conter no mínimo 10 dígitos contando com o DDD!", "Ok");
                            return;
                        }
                        MsgEnvio = "Enviando solicitação, aguarde...";
                        RefreshBtn = true;

                        // Any non-digit character left after stripping makes the conversion throw.
                        // The catch below then clears the "sending" message and spinner and shows
                        // the error.
                        var novocel = Convert.ToUInt64(tel.Replace(" ", "").Replace("(", "").Replace(")", "").Replace("-", ""));
                        var motorista = Preferences.Default.Get("Nome", "");

                        // Stored values are stripped to digits, parsed and reformatted. For
                        // example, "123.456.789-01" becomes 12345678901 and then "123.456.789-01"
                        // again. A missing key yields "", and the conversion throws into the
                        // catch.
                        var c = Preferences.Default.Get("Cpf", "").Replace(" ", "").Replace("-", "").Replace(".", "");
                        var cpf = Convert.ToUInt64(c).ToString(@"000\.000\.000\-00");
                        var cel = Preferences.Default.Get("Celular", "").Replace(" ", "").Replace("(", "").Replace(")", "").Replace("-", "");
                        // The pattern has twelve digit places, so an 11-digit number is
                        // left-padded. For example, 11987654321 becomes "(011) 9 8765-4321".
                        var celular = Convert.ToUInt64(cel).ToString(@"(000)\ 0 0000\-0000");

                        Destinatario dest = new Destinatario
                        {
                            Nome = "Suporte App Motorista",
                            Email = await SArquivo.GetEmailSuporteByChave("email_suporte_solmevo")
                        };

                        EmailMesage email = new EmailMesage
                        {
                            Remetente = "noreply@empresa.example",
                            Assunto = "Suporte App Motorista",
                            Mensagem = $"O motorista {motorista}, portador do CPF {cpf}, solicitou suporte em {DateTime.Now.ToString("dd MMMM yyyy 'às' HH:mm")} para alterar seu contato atual {celular}.\n" + $"Entrar em contato através do número {novocel}.",
                            Destinatarios = new List<Destinatario> { dest }
                        };

                        // Both outcomes clear the status text and spinner, show an alert, then
                        // return to VLogin.
                        if (await SArquivo.EnviarArquivo(email))
                        {
                            MsgEnvio = "";
                            await Application.Current.MainPage.DisplayAlert("Sucesso", "Sua solicitação foi enviada com sucesso!\nEm alguns minutos, alguém de nossa equipe entrará em contato!", "Ok");
                            RefreshBtn = false;
                            Application.Current.MainPage = new VLogin();
                        }
                        else
                        {
                            MsgEnvio = "";
                            await Application.Current.MainPage.DisplayAlert("Erro", "Não foi possível enviar sua solicitação!\nTente novamente mais tarde.", "Ok");
                            RefreshBtn = false;

                            Application.Current.MainPage = new VLogin();
                        }
                    }
                    catch (Exception ex)
                    {
                        // On any exception the status text and spinner are cleared, and the user
                        // stays on this page to retry.
                        MsgEnvio = "";
                        RefreshBtn = false;
                        await Application.Current.MainPage.DisplayAlert("Atenção", "Erro: " + ex.Message, "Ok");
                    }
                });
            }
        }

        public ICommand Reenviar
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        Sms = false;
                        Actv = true;
                        // Resend is hidden and the activity indicator shown while the request
                        // runs. A null reply throws at Contains and is handled by the catch below.
                        string? resposta = await SAutenticacao.ReenviarSms(UsuarioInfo.CnpjCpf);

                        if (resposta.Contains("Token enviado com sucesso"))
                        {
                            var cancellationTokenSource = new CancellationTokenSource();
                            var toast = Toast.Make("Seus código foi reenviado!", CommunityToolkit.Maui.Core.ToastDuration.Long, 20);
                            await toast.Show(cancellationTokenSource.Token);

                            // Resend stays hidden while Count shows the countdown.
                            // UpdateCounterAsync restores Sms when it reaches zero.
                            count = 30;
                            Actv = false;
                            Sms = false;
                            Count = true;
                            await UpdateCounterAsync();
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert("SMS", "Desculpe, não foi possível reenviar seu código!", "OK");
                            Actv = false;
                            Sms = true;
                        }
                    }
                    catch (Exception)
                    {
                        // The resend option is restored, as when the service says it could not
                        // resend.
                        await App.Current.MainPage.DisplayAlert("SMS", "Desculpe, erro ao reenviar seu código!", "OK");
                        Actv = false;
                        Sms = true;
                    }
                });
            }
        }

        /// <summary>
        /// Count() counts characters through LINQ. "12345" keeps send disabled and back enabled,
        /// while "123456" enables send and hides back.
        /// </summary>
        private void Codigo_TextChanged(string newText)
        {
            if (newText.Count() < 6)
            {
                BtnEnviar = false;
                BtnVoltar = true;
            }
            else
            {
                BtnEnviar = true;
                BtnVoltar = false;
            }
        }


    }
}
