/*
 * Sends a load record to the server's Carga endpoint as JSON and turns the reply into a
 * GetMsgCarga. On a failed status it shows an alert and returns null. Network and parsing
 * exceptions pass up to the caller.
 */
using MauiOrdens.Models;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;

namespace SolmeVo.Services
{
    public class SCarga
    {
        public async Task<GetMsgCarga?> Carga(PostApp post)
        {
            try
            {
                // A new client is created and disposed on each call, so no connection state is
                // kept between submissions.
                using (var _httpClient = new HttpClient())
                {

                    var json = JsonConvert.SerializeObject(post);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await _httpClient.PostAsync(Funcoes.ServerPost() + "api/PostApp/Carga", content);
                    // The body is read before the status check, but it is used only when the
                    // status is a success.
                    var responseString = await response.Content.ReadAsStringAsync();

                    if (response.IsSuccessStatusCode) //200-300
                    {
                        // Desserializar os dados da resposta
                        GetMsgCarga data = JsonConvert.DeserializeObject<GetMsgCarga>(responseString);
                        return data;
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized) //401
                    {
                        // After this alert, control falls through to the final return, so a 401
                        // also yields null.
                        await App.Current.MainPage.DisplayAlert("Atenção", "Token com defeito, por favor sair e logar novamente", "Ok");
                    }
                    else //Aqui deu erro na hora de gravar, código 404 - Algo defasado
                    {
                        await App.Current.MainPage.DisplayAlert("Atenção", "Desculpe, Esta carga não pode ser contabilizada", "Ok");
                        return null;

                    }
                }
            }
            catch (Exception)
            {
                // Rethrowing keeps the original stack trace, and VMCarga.TransacaoCarga catches
                // the exception and shows its message.
                throw;
            }
            return null;
        }

    }
}
