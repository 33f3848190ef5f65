/*
 * Decides the first page at app start from connectivity, the preferences saved on the device and,
 * for drivers, a fresh login call. No internet or any exception shows the login page with a
 * message; no saved CPF also leads to login; a COLABORADOR goes straight to the shell. For anyone
 * else, the first record from SLogin.Logar chooses among the shell, the authentication page and
 * login. In the two accepted cases, that record's fields are stored in Preferences before the
 * switch, so later screens read the refreshed values.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Networking;
using SolmeVo.Services;
using SolmeVo.Views;

namespace SolmeVo.ViewsModel
{
    public partial class VMStart : ObservableObject
    {
        SLogin SLogin = new SLogin();

        public async Task ChecarSessao()
        {
            try
            {
                // With no internet the login page is shown with a message.
                if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
                {
                    VLogin login = new VLogin();
                    login._msg = true;
                    login._msgErro = "Não há conexão de internet.";
                    Application.Current.MainPage = login;
                }
                else
                {
                    // With a null default, a key that was never set reads as null, and that null
                    // is what sends the user to login below.
                    string Cpf = Preferences.Get("Cpf", null);
                    var TipoUser = Preferences.Get("TipoUser", null);
                    string tokenauth = Preferences.Default.Get("Codigo", "0");

                    if (Cpf != null)
                    {
                        if(TipoUser == "COLABORADOR")//para o coloborador não verifica nenhum login e acessa o menu direto
                        {
                            Application.Current.MainPage = new VShell(); // Carrega a página principal
                        }
                        else
                        {
                            // Only the first element is read. An empty list makes HttpResult[0]
                            // throw, and the catch turns that into the login page showing the
                            // exception message.
                            var HttpResult = await SLogin.Logar(Cpf, tokenauth);

                            if (HttpResult != null)
                            {
                                // A record marked not registered whose name is the text "Não
                                // cadastrado." sends the user to plain login.
                                if (!HttpResult[0].Cadastrado && HttpResult[0].Nome == "Não cadastrado.")
                                {
                                    Application.Current.MainPage = new VLogin();
                                }
                                else if (HttpResult[0].Cadastrado && HttpResult[0].Validado == true && HttpResult[0].Assinado == true)
                                {
                                    Preferences.Default.Set("Nome", HttpResult[0].Nome);
                                    Preferences.Default.Set("Cpf", HttpResult[0].CnpjCpf);
                                    Preferences.Default.Set("Celular", HttpResult[0].Celular);
                                    Preferences.Default.Set("PessoaId", HttpResult[0].Id);
                                    Preferences.Default.Set("TipoUser", "MOTORISTA");
                                    // The cast cannot meet a null here, because this branch
                                    // already required Validado == true.
                                    Preferences.Default.Set("Acesso", (bool)HttpResult[0].Validado);
                                    Preferences.Default.Set("Cadastrado", HttpResult[0].Cadastrado);
                                    Preferences.Default.Set("Codigo", HttpResult[0].Token);
                                    // DeviceId is reset to 0 on every accepted login.
                                    Preferences.Default.Set("DeviceId", 0);

                                    Application.Current.MainPage = new VShell(); // Carrega a página principal

                                }
                                else if (HttpResult[0].Cadastrado && HttpResult[0].Validado == false && HttpResult[0].Assinado == true && HttpResult[0].Id > 0)
                                {
                                    Preferences.Default.Set("Nome", HttpResult[0].Nome);
                                    Preferences.Default.Set("Cpf", HttpResult[0].CnpjCpf);
                                    Preferences.Default.Set("Celular", HttpResult[0].Celular);
                                    Preferences.Default.Set("PessoaId", HttpResult[0].Id);
                                    Preferences.Default.Set("TipoUser", "MOTORISTA");
                                    Preferences.Default.Set("Acesso", (bool)HttpResult[0].Validado);
                                    Preferences.Default.Set("Cadastrado", HttpResult[0].Cadastrado);
                                    Preferences.Default.Set("Codigo", HttpResult[0].Token);
                                    Preferences.Default.Set("DeviceId", 0);

                                    Application.Current.MainPage = new VAutenticacao(HttpResult[0]);
                                }
                                else if (HttpResult[0].Cadastrado && HttpResult[0].Validado == false && HttpResult[0].Assinado == false)
                                {
                                    Application.Current.MainPage = new VLogin();
                                }
                                else
                                {
                                    Application.Current.MainPage = new VLogin();
                                }
                            }
                            else
                            {
                                Application.Current.MainPage = new VLogin();
                            }
                        }                       
                    }
                    else
                    {
                        Application.Current.MainPage = new VLogin();
                    }

                   
                }

            }
            catch (Exception ex)
            {
                // Any exception ends at the login page with its raw message shown.
                VLogin login = new VLogin();
                login._msg = true;
                login._msgErro = ex.Message;
                Application.Current.MainPage = login;
            }

        }


    }
}
