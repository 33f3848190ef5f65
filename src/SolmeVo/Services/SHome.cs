/*
 * Gathers data for the home screen from three services: blog categories from the system API,
 * current weather from Constantes.endUrlTempo, and a place name from reverse geocoding at
 * Constantes.endUrlCidade. Only the system API call carries the Basic header; the other two pass
 * their parameters in the query string. Every method returns null on any failure.
 */
using SolmeVo.Models;
using MauiOrdens.Services;
using Newtonsoft.Json;
using System.Net.Http.Json;
using System.Net.Http.Headers;

namespace SolmeVo.Services
{
    public class SHome
    {
        /// <summary>
        /// Of the three methods, only this one checks the status code before reading the body.
        /// </summary>
        public async Task<List<BlogCategoria>?> GetWebView()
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

                using var response = await httpClient.GetAsync(Constantes.endUrlSys + $"/Blog/GetCategorias");

                if (response.IsSuccessStatusCode)
                    return await response.Content.ReadFromJsonAsync<List<BlogCategoria>>();
                else
                    return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// GetStringAsync throws on a non-success status and the catch handles it, so an error
        /// status also yields null. The coordinates are sent as one query pair, for example
        /// query=-23.5,-46.6.
        /// </summary>
        public async Task<WeatherModelNew> GetPrevisao(string lat, string lon)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string url = $"{Constantes.endUrlTempo}/weather/currentConditions/json?api-version=1.0&query={lat},{lon}&subscription-key={Constantes.ApiId}&language=pt-BR";
                    var response = await httpClient.GetStringAsync(url);
                    var dados = JsonConvert.DeserializeObject<WeatherModelNew>(response);
                    return dados;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// The lat and lon strings are concatenated into the query as given, for example
        /// lat=-23.5&amp;lon=-46.6. The JSON response is mapped to PrevisaoTempo with
        /// Newtonsoft.Json.
        /// </summary>
        public async Task<PrevisaoTempo> GetCidade(string lat, string lon)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string url = Constantes.endUrlCidade + "/reverse?format=jsonv2&lat=" + lat + "&lon=" + lon; ;
                    var response = await httpClient.GetStringAsync(url);
                    var dados = JsonConvert.DeserializeObject<PrevisaoTempo>(response);
                    return dados;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        
    }
}
