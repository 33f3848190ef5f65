/*
 * Calls the person endpoints used in token sign-in. One checks a code for a person Id; the other
 * asks the server to send a token for a CPF. Both POST with no body and attach the Basic header.
 * They return the response text on success and null on an error status or exception, so a null
 * result does not say which failure occurred.
 */
using MauiOrdens.Services;
using System.Net.Http.Headers;

namespace SolmeVo.Services
{
    public class SAutenticacao
    {
        /// <summary>
        /// The trailing /0 is part of the route. For example, Id 7 and code 1234 post to
        /// /Pessoa/ValidarToken/7/1234/0.
        /// </summary>
        public async Task<string> Validar(int Id, string Codigo)
        {
            try
            {
                using var client = new HttpClient();
                using var request = new HttpRequestMessage(HttpMethod.Post, Constantes.endUrlSys + $"/Pessoa/ValidarToken/{Id}/{Codigo}/0");
                // Adicionando o token de autenticação ao cabeçalho da requisição
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod);
                using var response = await client.SendAsync(request);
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

        /// <summary>
        /// The CPF goes into the path unchanged, so any formatting characters in it are sent as
        /// they are.
        /// </summary>
        public async Task<string> ReenviarSms(string cpf)
        {
            try
            {
                using var client = new HttpClient();
                using var request = new HttpRequestMessage(HttpMethod.Post, Constantes.endUrlSys + "/Pessoa/EnviarToken/" + cpf);
                // Adicionando o token de autenticação ao cabeçalho da requisição
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod);
                using var response = await client.SendAsync(request);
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
