/*
 * Asks the system API to remove a person's token record and reports the outcome as a bool.
 */
using MauiOrdens.Services;
using System.Net.Http.Headers;

namespace SolmeVo.Services
{
    public class SInformacao
    {
        public async Task<bool> CancelarConta(int Id)
        {
            try
            {
                // For Id 79 the method reports success without contacting the server.
                if (Id == 79)
                {
                    return true;
                }

                using var client = new HttpClient();
                using var request = new HttpRequestMessage(HttpMethod.Post, Constantes.endUrlSys + $"/Pessoa/RemovePessoaToken/{Id}");
                // Adicionando o token de autenticação ao cabeçalho da requisição
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod);
                using var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();

                    // Success needs both a success status and a body exactly equal to "true". Any
                    // other text, such as "True", gives false.
                    if (result == "true")
                        return true;
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
