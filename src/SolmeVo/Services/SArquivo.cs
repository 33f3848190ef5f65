/*
 * Wraps the system API endpoints for files and e-mail: listing a record's files, downloading one
 * file's bytes, posting an e-mail message and looking up a support address by key. Each method
 * builds its own HttpClient with the Basic header from Constantes.apiCod and disposes it when it
 * returns. A non-success status or any exception becomes a fallback value, null or false, instead
 * of an exception. The methods share no state, so they can be called in any order.
 */
using SolmeVo.Models;
using MauiOrdens.Services;
using Newtonsoft.Json;
using System.Net.Http.Json;
using System.Text;
using System.Net.Http.Headers;

namespace SolmeVo.Services
{
    public class SArquivo
    {
        /// <summary>
        /// The JSON body is deserialized into the list. A null result stands for both an error
        /// status and a caught exception, so callers cannot tell the two apart.
        /// </summary>
        public async Task<List<Arquivos?>> GetArquivosList(int Id)
        {
            try
            {
                using var httpClient = new HttpClient
                {
                    DefaultRequestHeaders =
        {
            Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod)
        }
                };

                using var response = await httpClient.GetAsync(Constantes.endUrlSys + $"/arquivo/get/{Id}");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadFromJsonAsync<List<Arquivos>>();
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

        /// <summary>
        /// Returns the raw response bytes for a file Id, for example from /arquivo/getfileid/12.
        /// Failure is signalled by null rather than an empty array, so check for null before
        /// reading the length.
        /// </summary>
        public async Task<byte[]> AbrirArquivo(int Id)
        {
            try
            {

                using var httpClient = new HttpClient
                {
                    DefaultRequestHeaders =
        {
            Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod)
        }
                };

                using var response = await httpClient.GetAsync(Constantes.endUrlSys + $"/arquivo/getfileid/{Id}");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsByteArrayAsync();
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

        /// <summary>
        /// The message is serialized with Newtonsoft.Json as UTF-8 JSON. The result only reports
        /// whether the POST got a success status; the response body is never read.
        /// </summary>
        public async Task<bool> EnviarArquivo(EmailMesage email)
        {
            try
            {
                using var httpClient = new HttpClient();
                var postUri = new Uri(Constantes.endUrlSys + "/Email/Send");
                using var json = new StringContent(JsonConvert.SerializeObject(email), Encoding.UTF8, "application/json");

                // Adicionando o token de autenticação ao cabeçalho da requisição
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod);

                using var response = await httpClient.PostAsync(postUri, json);
                if (response.IsSuccessStatusCode)
                {
                    return true;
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

        /// <summary>
        /// The key is appended to the path as given. The response body is returned unchanged as a
        /// string, and null means either an error status or an exception.
        /// </summary>
        public async Task<string> GetEmailSuporteByChave(string chave)
        {
            try
            {
                using var httpClient = new HttpClient
                {
                    DefaultRequestHeaders =
        {
            Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod)
        }
                };

                using var response = await httpClient.GetAsync(Constantes.endUrlSys + "/Email/GetEmailSuporteByChave/" + chave);


                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    return result;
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
