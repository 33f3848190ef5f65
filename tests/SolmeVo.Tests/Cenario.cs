using System.Text.Json;
using SolmeVo.Api;
using SolmeVo.Host;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolmeVo.Tests;

/// <summary>
/// Each test gets a fresh API stand-in (state seeded from dados.json) and starts the app in the
/// phone stand-in with its own preferences folder.
/// </summary>
public abstract class Cenario : IAsyncLifetime
{
    WebApplication _api;
    protected Dados Dados => ApiStandIn.Dados;

    public Task InitializeAsync() => IniciarApi();

    public Task DisposeAsync() => PararApi();

    /// <summary>Starts the API stand-in anew, its state seeded again from dados.json.</summary>
    protected async Task IniciarApi()
    {
        _api = ApiStandIn.Create(Array.Empty<string>());
        await _api.StartAsync();
    }

    protected async Task PararApi()
    {
        if (_api != null)
            await _api.DisposeAsync();
        _api = null;
    }

    protected static Telefone Iniciar(Dictionary<string, object> preferencias = null, Action<Opcoes> ajustar = null)
    {
        var o = new Opcoes { Pasta = Path.Combine(Path.GetTempPath(), "solmevo-teste-" + Guid.NewGuid().ToString("N")) };
        Directory.CreateDirectory(o.Pasta);
        if (preferencias != null)
            File.WriteAllText(Path.Combine(o.Pasta, "preferencias.json"), JsonSerializer.Serialize(preferencias));
        ajustar?.Invoke(o);
        var t = Telefone.Iniciar(o);
        t.Aguardar();
        return t;
    }

    protected static void Ver(Telefone t, string texto) =>
        Assert.True(t.AguardarTexto(texto), $"esperava \"{texto}\" na tela:\n{t.Tela()}");

    /// <summary>Waits until the screen satisfies the condition (at most 15 s).</summary>
    protected static void VerQue(Telefone t, Func<string, bool> condicao)
    {
        var fim = DateTime.Now.AddSeconds(15);
        while (!condicao(t.Tela()) && DateTime.Now < fim)
            Thread.Sleep(100);
        Assert.True(condicao(t.Tela()), t.Tela());
    }

    protected static void Tocar(Telefone t, string texto)
    {
        Ver(t, texto);
        Ok(t.Tocar(texto));
    }

    protected static void Digitar(Telefone t, string campo, string texto)
    {
        Ver(t, $"[{campo}:");
        Assert.StartsWith("digitou", t.Digitar(campo, texto));
    }

    protected static void Responder(Telefone t, string mensagem, string resposta)
    {
        Ver(t, mensagem);
        Ok(t.Responder(resposta));
    }

    /// <summary>The phone did what it was told (it answers "não há ..." or "Erro ..." otherwise).</summary>
    protected static void Ok(string resultado) => Assert.Matches("^(tocou|digitou|respondeu|aba|escolheu) ", resultado);
}
