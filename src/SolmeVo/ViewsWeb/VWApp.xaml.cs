/*
 * Loads a blog's address into the web view, adding an https scheme when it has neither http nor
 * https. Another path packs the stored CPF, the person id and today's date into JSON, AES-encrypts
 * it and opens a local server with the result as a query parameter. The encrypted form is the IV,
 * then the key, then the ciphertext, Base64-encoded and URL-encoded.
 */
using Newtonsoft.Json;
using SolmeVo.Models;
using System.Security.Cryptography;
using System.Web;

namespace SolmeVo.ViewsWeb;

public partial class VWApp : ContentPage
{
	public VWApp(Blog blog)
	{
		InitializeComponent();
		// With a null Url the web view's source is left unset.
		if (blog.Url != null)
		{
			if (blog.Url.StartsWith("https://") || blog.Url.StartsWith("http://"))
			{
                webview.Source = blog.Url;
            }
			else
			{
                webview.Source = "https://" + blog.Url;
            }
        }	    
	}

	private void EnviarParametro()
	{
        // Strips spaces, dashes and dots, so "123.456.789-00" becomes "12345678900".
        var cpf = Preferences.Default.Get("Cpf", "").Replace(" ", "").Replace("-", "").Replace(".", "");
        // Pads the id to five digits: 42 becomes "00042", and a missing id gives "00000".
        var id = Preferences.Default.Get("PessoaId", 0).ToString("D5");
        var dtAtual = DateTime.Now.ToString("yyyy/MM/dd");

        // Objeto JSON a ser criptografado
        var jsonObject = new
        {
            cpf = cpf,
            id = id,
            dt = dtAtual
        };

        // Serializar e criptografar o objeto JSON
        string encrypted = EncryptObject(jsonObject);

        // Carregar o navegador com a URL e o parâmetro criptografado
        string url = $"http://192.168.0.68:5000?parametro={encrypted}";

        webview.Source = new UrlWebViewSource { Url = url };
        Content = webview;
    }

    public static string EncryptObject(object jsonObject)
    {
        // Serializar o objeto para JSON
        string jsonString = JsonConvert.SerializeObject(jsonObject);
        // Criptografar a string JSON
        return Encrypt(jsonString);
    }

    public static string Encrypt(string plainText)
    {
        using (Aes aes = Aes.Create())
        {
            aes.GenerateIV();
            aes.GenerateKey(); // Gera uma chave aleatória

            var encryptor = aes.CreateEncryptor();

            using (var memoryStream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                using (var streamWriter = new StreamWriter(cryptoStream))
                {
                    // Disposing the writer and crypto stream here flushes the final padded block
                    // before memoryStream is read.
                    streamWriter.Write(plainText);
                }

                var iv = aes.IV;
                var key = aes.Key;
                var encryptedContent = memoryStream.ToArray();

                // Concatenar IV, chave e o texto criptografado
                var result = new byte[iv.Length + key.Length + encryptedContent.Length];
                // The IV (16 bytes) and the key (32 bytes by default) come first, so a reader can
                // split the data at fixed offsets.
                Buffer.BlockCopy(iv, 0, result, 0, iv.Length);
                Buffer.BlockCopy(key, 0, result, iv.Length, key.Length);
                Buffer.BlockCopy(encryptedContent, 0, result, iv.Length + key.Length, encryptedContent.Length);

                // Converter em base64 e codificar para URL
                return HttpUtility.UrlEncode(Convert.ToBase64String(result));
            }
        }
    }
}
