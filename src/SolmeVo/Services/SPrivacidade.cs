/*
 * Asks the person API to create a token for a CPF with a Basic-authenticated POST and returns the
 * list of user records in the response. A non-success status or any exception gives null instead
 * of an error.
 */
using MauiOrdens.Models;
using MauiOrdens.Services;

using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace SolmeVo.Services;
public class SPrivacidade
{
    public async Task<List<UsuarioInfo>?> Privacidade(string Cpf)
    {


        try
        {
            using var httpClient = new HttpClient();
            using var request = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(Constantes.endUrlSys + "/Pessoa/CreatePessoaToken/" + Cpf)
            };
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod);
            using var response = await httpClient.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {

                return await response.Content.ReadFromJsonAsync<List<UsuarioInfo>?>();
            }
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
