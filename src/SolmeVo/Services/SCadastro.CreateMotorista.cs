/*
 * Registers a driver by POSTing the name, CPF, phone and municipality Id as path segments. This
 * method belongs to the partial SCadastro class.
 */
using MauiOrdens.Services;
using System.Net.Http.Headers;

namespace SolmeVo.Services
{
    public partial class SCadastro
    {
        /// <summary>
        /// The values are placed in the path as given. Success returns the response body; both an
        /// error status and an exception return the literal "Erro", so callers compare against that
        /// string rather than checking for null.
        /// </summary>
        public async Task<string> Cadastrar(string nome, string cpf, string celular, int municipioId)
        {
            try
            {
                using var client = new HttpClient();
                using var request = new HttpRequestMessage(HttpMethod.Post, Constantes.endUrlSys + $"/Pessoa/CreateMotorista/{nome}/{cpf}/{celular}/{municipioId}");
                // Adicionando o token de autenticação ao cabeçalho da requisição
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod);
                using var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    return "Erro";
                }
            }
            catch (Exception ex)
            {
                return "Erro";
            }
        }
    }
}
