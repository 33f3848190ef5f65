/*
 * Posts a PostApp payload to the file endpoint as UTF-8 JSON with the Basic header.
 */
using SolmeVo.Models;
using MauiOrdens.Models;
using MauiOrdens.Services;
using Newtonsoft.Json;
using System.Net.Http.Json;
using System.Text;
using System.Net.Http.Headers;

namespace SolmeVo.Services
{
    public class SDescarga
    {
        /// <summary>
        /// The outer task completes once the POST returns. On success it yields a second task, not
        /// yet awaited, that reads the body as text, so callers must await twice. Null comes from
        /// an error status or an exception.
        /// </summary>
        public async Task<Task<string?>> Descarga(PostApp transacoes)
        {
            try
            {
                using var httpClient = new HttpClient();
                var postUri = new Uri(Constantes.endUrlSys + "/Arquivo/PostApp");
                var json = new StringContent(JsonConvert.SerializeObject(transacoes), Encoding.UTF8, "application/json");

                // Adicionando o token de autenticação ao cabeçalho da requisição
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod);

                var response = await httpClient.PostAsync(postUri, json);
                if (response.IsSuccessStatusCode)
                {
                    return response.Content.ReadAsStringAsync();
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
