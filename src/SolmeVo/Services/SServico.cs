/*
 * Fetches the access menu entries for a person with a Basic-authenticated GET and returns them, or
 * null on a non-success status or any exception.
 */
using MauiOrdens.Services;
using SolmeVo.Models;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace SolmeVo.Services;
public class SServico
{
    public async Task<List<MenuApp>?> GetServicos(string pessoaId)
    {
        try
        {
            using var httpClient = new HttpClient();
            // The trailing 3 is a fixed path segment sent with every request, after the person id.
            var url = $"{Constantes.endUrlSys}/Pessoa/GetMenuAcesso/{pessoaId}/3";
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod);
            using var response = await httpClient.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<List<MenuApp>?>();
            }
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

}
