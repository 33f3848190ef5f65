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

    public async Task InitializeAsync()
    {
        _api = ApiStandIn.Create(Array.Empty<string>());
        await _api.StartAsync();
    }

    public async Task DisposeAsync() => await _api.DisposeAsync();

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

    protected static void Ok(string resultado) => Assert.StartsWith("tocou", resultado.Replace("digitou", "tocou").Replace("respondeu", "tocou").Replace("aba", "tocou"));
}
