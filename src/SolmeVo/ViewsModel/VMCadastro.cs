/*
 * Backs the driver sign-up screen. Enviar validates the form and only then calls Cadastro, which
 * joins DDD and phone, posts through SCadastro and chooses an alert by searching the reply for
 * fixed phrases. Password visibility lives in three flags: BtnSenha flips them, and
 * senha_TextChanged adjusts them each time Senha is set. On success the CPF is saved to
 * preferences and the main page becomes the privacy view.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using SolmeVo.Services;

namespace SolmeVo.ViewsModel
{
    public partial class VMCadastro : ObservableObject
    {
        [ObservableProperty]
        private string _nome;
        [ObservableProperty]
        private string _cpf;
        [ObservableProperty]
        private string _celular;
        [ObservableProperty]
        private string _ddd;
        [ObservableProperty]
        private bool _senhaVisivel;
        [ObservableProperty]
        private bool _senhaNaoVisivel;
        [ObservableProperty]
        private bool _password;
        private string _senha;

        public string Senha
        {
            get => _senha;
            set
            {
                _senha = value;
                // The command runs the text-changed logic on every assignment, so the visibility
                // flags follow each edit.
                TextChangedCommand.Execute(value);
            }
        }
        public ICommand TextChangedCommand { get; }
        /// <summary>
        /// Created along with the view model, so the service reads the stored token at that moment.
        /// </summary>
        SCadastro SCadastro = new SCadastro();

        public VMCadastro()
        {
            SenhaNaoVisivel = false;
            SenhaVisivel = false;
            TextChangedCommand = new Command<string>(senha_TextChanged);
        }

        private async Task Cadastro()
        {
            // Spaces are stripped after joining, e.g. Ddd "11" and Celular "9123 4567" give
            // "1191234567".
            var celular = (Ddd + Celular).Replace(" ", "");
            // The corporation id is always sent as 0 from here.
            var response = await SCadastro.Cadastrar(Nome, Cpf, celular, 0);
            // Matching is by substring in this order, so a reply containing both "Erro" and the
            // CPF phrase shows the generic error.
            if (response.Contains("Motorista já cadastrado"))
            {
                await Application.Current.MainPage.DisplayAlert("Atenção", "Você já possui cadastro, volte para o login e entre!", "OK");
            }
            else if (response.Contains("Erro"))
            {
                await Application.Current.MainPage.DisplayAlert("Atenção", "Erro! Entre em contato com o suporte!", "OK");

            }
            else if (response.Contains("Cnpj/Cpf inválido"))
            {
                await Application.Current.MainPage.DisplayAlert("Atenção", "CPF informado é inválido!", "OK");
            }
            else
            {
                // Any response matching none of the phrases lands here and is treated as success;
                // a failed status or a lost connection gives "Erro", handled above.
                Preferences.Default.Set("Cpf", Cpf);
                await Application.Current.MainPage.DisplayAlert("Sucesso", "Casdatro realizado com sucesso!", "OK");
                // Replacing MainPage discards the sign-up page rather than pushing onto it.
                Application.Current.MainPage = new SolmeVo.ViewsWeb.VWPrivacidade();
            }
        }

        [RelayCommand]
        private void Voltar()
        {
            Application.Current.MainPage = new SolmeVo.Views.VLogin();
        }

        [RelayCommand]
        private async void Enviar()
        {
            // Null or empty fields are caught first, so the later checks never see null.
            if (string.IsNullOrEmpty(Nome) || string.IsNullOrEmpty(Cpf) || string.IsNullOrEmpty(Celular) || string.IsNullOrEmpty(Ddd))
            {
                await Application.Current.MainPage.DisplayAlert("Atenção", "Todos os campos devem ser preenchidos!", "OK");
            }
            else if (Nome.Contains(".") || Nome.Contains(",") || Cpf.Contains(".") || Celular.Contains(".") || Ddd.Contains("."))
            {
                await Application.Current.MainPage.DisplayAlert("Atenção", "Os campos não devem conter caracteres!", "OK");
            }
            else
            {
                // Lengths count characters as typed, so "9123 4567" (9 characters) passes even
                // though only 8 digits remain after spaces are stripped.
                if ((Cpf.Length == 11) && (Celular.Length == 8 || Celular.Length == 9) && (Ddd.Length == 2))
                {
                    await Cadastro();
                }
                else if (Cpf.Length != 11)
                {
                    await Application.Current.MainPage.DisplayAlert("Atenção", "Cpf deve conter 11 dígitos!", "OK");
                }
                else if (Celular.Length < 8)
                {
                    await Application.Current.MainPage.DisplayAlert("Atenção", "Celular deve conter 8 ou 9 dígitos!", "OK");
                }
                else if (Ddd.Length != 2)
                {
                    await Application.Current.MainPage.DisplayAlert("Atenção", "Ddd deve conter 2 dígitos!", "OK");
                }
                else
                {
                    // Reached only when Cpf and Ddd are valid but Celular is longer than 9
                    // characters.
                    await Application.Current.MainPage.DisplayAlert("Atenção", "Celular ou Cpf está incorreto!", "OK");
                }
            }
        }
        [RelayCommand]
        private void BtnSenha()
        {
            // The toggle always leaves SenhaNaoVisivel opposite to SenhaVisivel and sets Password
            // equal to SenhaVisivel.
            if (SenhaVisivel)
            {
                SenhaVisivel = false;
                Password = false;
                SenhaNaoVisivel = true;
            }
            else
            {
                SenhaVisivel = true;
                Password = true;
                SenhaNaoVisivel = false;
            }
        }

        /// <summary>
        /// With text present, SenhaNaoVisivel decides the outcome: if it is set, Password is false;
        /// otherwise Password and SenhaVisivel become true. Clearing the text resets both icon
        /// flags but leaves Password unchanged.
        /// </summary>
        private void senha_TextChanged(string newText)
        {
            if (!string.IsNullOrEmpty(newText))
            {
                if (SenhaNaoVisivel)
                {
                    Password = false;
                }
                else
                {
                    Password = true;
                    SenhaVisivel = true;
                }
            }
            else
            {
                SenhaVisivel = false;
                SenhaNaoVisivel = false;
            }
        }
    }
}
