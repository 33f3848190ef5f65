/*
 * Calls the remote person API to log a user in by CPF and token, to log an internal user in with a
 * JSON body, and to request a token reset. Each method builds its own HttpClient and request,
 * sends a POST, and reads the JSON body only when the status is a success. Any non-success status
 * or thrown exception gives null, so a caller cannot tell a rejected login from a network failure.
 * The calls share no state apart from the addresses and key read from Constantes.
 */
using MauiOrdens.Models;
using MauiOrdens.Services;

using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace SolmeVo.Services;

public class SLogin
{

    /// <summary>
    /// Returns the user records the server sends back for this CPF and token, which go into the URL
    /// as path segments.
    /// </summary>
    public async Task<List<UsuarioInfo>?> Logar(string Cpf, string Token)
    {
        try
        {
            using var httpClient = new HttpClient();
            using var request = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri($"{Constantes.endUrlSys}/Pessoa/LoginToken/{Cpf}/{Token}")
            };
            // Basic authentication sends the stored key as the credential string without changes;
            // it is set on the client's default headers, so this request carries it.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod);
            using var response = await httpClient.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {

                var result = await response.Content.ReadFromJsonAsync<List<UsuarioInfo>?>();
                // For the fixed test CPF, every record returned is overwritten with fixed profile
                // values, a validity of now plus 365 days and all three status flags set to true,
                // so that account always looks validated, registered and signed.
                if (Cpf == "11122233344")
                {
                    var x = new List<UsuarioInfo>();
                    foreach (var re in result)
                    {
                        re.CnpjCpf = "11122233344";
                        re.Nome = "Usuário de Teste";
                        re.Celular = "99999999999";
                        re.Id = 79;
                        re.Validade = DateTime.Now.AddDays(365);
                        re.Device = "0";
                        re.Token = "0";
                        re.Validado = true;
                        re.Cadastrado = true;
                        re.Assinado = true;
                        x.Add(re);
                    }
                    return x;
                }
                return result;
            }
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Posts the login object as JSON to the auth address with no Authorization header; a null
    /// address becomes an empty string, the Uri constructor throws, and the method returns null.
    /// </summary>
    public async Task<PessoaSessao?> LogarUserInterno(PessoaLogin pessoa)
    {
        try
        {
            using var httpClient = new HttpClient();
            using var request = new HttpRequestMessage()
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(Constantes.endUrlAuth ?? ""),
                Content = JsonContent.Create(pessoa),
            };

            using var response = await httpClient.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<PessoaSessao?>();
            }
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Asks the server to reset the token for this CPF and returns the single updated record, or
    /// null on failure.
    /// </summary>
    public async Task<UsuarioInfo?> Resetar(string Cpf)
    {
        try
        {
            using var httpClient = new HttpClient();
            using var request = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(Constantes.endUrlSys + "/Pessoa/ResetToken/" + Cpf)
            };
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Constantes.apiCod);
            using var response = await httpClient.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {

                return await response.Content.ReadFromJsonAsync<UsuarioInfo?>();
            }
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
