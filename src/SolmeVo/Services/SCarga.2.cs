using SolmeVo.Models;
using MauiOrdens.Models;
using MauiOrdens.Services;
using Newtonsoft.Json;
using System.Net.Http.Json;
using System.Text;
using System.Net.Http.Headers;
namespace SolmeVo.Services
{
    public class SCarga
    {
        /// <summary>
        /// Posts the transactions as JSON and returns the server's body text, or null on failure.
        /// </summary>
        public async Task<string> Carga(PostApp transacoes)
        {
            try
            {
                var httpClient = new HttpClient();
                var postUri = new Uri(Constantes.endUrlSys + "/Arquivo/PostApp");
                var json = new StringContent(JsonConvert.SerializeObject(transacoes), Encoding.UTF8, "application/json");
                // Adicionando o token de autenticação ao cabeçalho da requisição
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod);
                var response = await httpClient.PostAsync(postUri, json);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
