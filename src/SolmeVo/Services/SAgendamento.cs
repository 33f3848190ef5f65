/*
 * Fetches the loads for a user from the system API with a Basic authorization header. Any failure
 * becomes null, so callers test the result for null instead of catching exceptions.
 */
using System.Net.Http.Json;
using System.Net.Http.Headers;
using MauiOrdens.Models;
using MauiOrdens.Services;


namespace SolmeVo.Services
{
    public class SAgendamento
    {       
        /// <summary>
        /// The user's Id goes into the path, so Id 5 requests /Carga/GetByUser/5. A non-success
        /// status gives null, and so does any exception, including one from a null userInfo,
        /// because userInfo.Id is read inside the try.
        /// </summary>
        public async Task<List<RetCarga?>> GetCargaList(MauiOrdens.Models.UsuarioInfo userInfo)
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

                using var response = await httpClient.GetAsync(Constantes.endUrlSys + $"/Carga/GetByUser/{userInfo.Id}");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadFromJsonAsync<List<RetCarga>>();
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
