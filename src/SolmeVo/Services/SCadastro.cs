/*
 * Sends a driver registration to a remote web method. The fields are serialized to JSON,
 * Base64-encoded and wrapped in an envelope with the method name. The envelope is posted with a
 * bearer token read from preferences, and the reply text is returned.
 */
using Microsoft.Maui.Storage;
using System.Text.Json;
using System.Net.Http.Json;
using System.Text;

namespace SolmeVo.Services
{
    public partial class SCadastro
    {
        /// <summary>
        /// Read once when the instance is created, so a token saved to preferences afterwards is
        /// not seen by this instance; it is empty if no token is stored.
        /// </summary>
        private string _token { get; set; } = Preferences.Default.Get("Token", string.Empty);

        public async Task<string> Cadastrar(string nome, string cpf, string celular, int? corporacaoId)
        {
            string resposta = "";
            var url = "https://appmobile.example/server/StaticWebContent/Service/DriverService.aspx/InsertMotorista";

            var pessoa = new
            {
                Nome = nome,
                Cnpj_Cpf = cpf,
                Celular = celular,
                CorporacaoId = corporacaoId
            };

            var fetch = new
            {
                MethodName = "InsertMotorista",
                MethodData = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(pessoa)))
            };

            var content = JsonContent.Create(fetch);
            using HttpClient httpCliente = new();
            httpCliente.DefaultRequestHeaders.Add("Authorization", $"Bearer {_token}");
            var response = await httpCliente.PostAsync(url, content);
            // A non-success status returns the empty string without reading the body.
            if (response.IsSuccessStatusCode)
            {
                resposta = await response.Content.ReadAsStringAsync();
            }

            return resposta;
        }
    }
}
