// Stand-in for the company's web API (people, SMS codes, loads, files, e-mail, news, menus) and for
// the weather (Azure Maps current conditions) and reverse-geocoding (Nominatim) services. State is
// kept in memory, seeded from dados.json; every reply is computed from the request and that state.
// No SMS can be sent: the codes it issues are printed on its console and kept in Pessoa.CodigoSms.
using System.Globalization;
using System.Text;
using System.Text.Json;
using MauiOrdens.Models;
using SolmeVo.Models;

namespace SolmeVo.Api;

public class Pessoa
{
    public int Id { get; set; }
    public string Nome { get; set; }
    public string CnpjCpf { get; set; }
    public string Celular { get; set; }
    public bool Colaborador { get; set; }
    public string Senha { get; set; }
    public bool Assinado { get; set; }
    public bool Validado { get; set; }
    /// <summary>Code of the device that holds the access; null while no device holds it.</summary>
    public string Dispositivo { get; set; }
    public string CodigoSms { get; set; }
    public int? MunicipioId { get; set; }
    public List<int> Menu { get; set; } = new();
}

public class ArquivoCarga
{
    public int Id { get; set; }
    public int CargaId { get; set; }
    public string NomeArquivo { get; set; }
    public string Conteudo { get; set; }
}

public class Estacao
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string phrase { get; set; }
    public double temperature { get; set; }
    public double apparentTemperature { get; set; }
    public double windChillTemperature { get; set; }
    public double dewPoint { get; set; }
    public int relativeHumidity { get; set; }
    public double wind { get; set; }
    public double windGust { get; set; }
    public int uvIndex { get; set; }
    public string uvIndexPhrase { get; set; }
    public double visibility { get; set; }
    public string obstructionsToVisibility { get; set; }
    public double pressure { get; set; }
    public string pressureTendency { get; set; }
}

public class Cidade
{
    public string Town { get; set; }
    public string State { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}

public class Credencial
{
    public string Usuario { get; set; }
    public string Senha { get; set; }
}

/// <summary>The whole state: what dados.json seeds and what the app posts since.</summary>
public class Dados
{
    public Credencial Credencial { get; set; }
    public string TokenAuth { get; set; }
    public string ChaveTempo { get; set; }
    public Dictionary<string, string> EmailsSuporte { get; set; } = new();
    public List<Pessoa> Pessoas { get; set; } = new();
    public List<MenuApp> Menus { get; set; } = new();
    public List<RetCarga> Cargas { get; set; } = new();
    public List<ArquivoCarga> Arquivos { get; set; } = new();
    public List<BlogCategoria> BlogCategorias { get; set; } = new();
    public List<Estacao> Estacoes { get; set; } = new();
    public List<Cidade> Cidades { get; set; } = new();
    public List<EmailMesage> EmailsEnviados { get; set; } = new();
}

public static class ApiStandIn
{
    public const string Endereco = "http://127.0.0.1:5180";
    static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    /// <summary>The state of the last instance created (the tests read SMS codes and e-mails here).</summary>
    public static Dados Dados { get; private set; }

    public static Dados Carregar(string arquivo) =>
        JsonSerializer.Deserialize<Dados>(File.ReadAllText(arquivo), Json);

    public static WebApplication Create(string[] args, string arquivo = null)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls(Endereco);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var dados = Dados = Carregar(arquivo ?? Path.Combine(AppContext.BaseDirectory, "dados.json"));
        var app = builder.Build();
        var trava = new object();

        // The company's API wants the Basic credential; the auth address, the load post under
        // Funcoes.ServerPost() and the weather and city services do not get it from the app.
        string[] semCredencial = { "/auth/", "/api/PostApp/", "/weather/", "/reverse" };
        app.Use(async (ctx, next) =>
        {
            var caminho = ctx.Request.Path.Value ?? "";
            if (!semCredencial.Any(p => caminho.StartsWith(p, StringComparison.OrdinalIgnoreCase)) && !CredencialValida(ctx.Request, dados))
            {
                ctx.Response.StatusCode = 401;
                return;
            }
            await next();
        });

        Pessoa PorCpf(string cpf) => dados.Pessoas.FirstOrDefault(p => p.CnpjCpf == cpf);

        UsuarioInfo Info(Pessoa p) => new()
        {
            Id = p.Id, Nome = p.Nome, CnpjCpf = p.CnpjCpf, Celular = p.Celular, Cadastrado = true,
            Validado = p.Validado, Assinado = p.Assinado, Token = p.Dispositivo, Device = p.Colaborador ? "sys" : p.Dispositivo,
            Validade = DateTime.Now.AddDays(30)
        };

        void EnviarSms(Pessoa p)
        {
            p.CodigoSms = Random.Shared.Next(100000, 1000000).ToString();
            Console.WriteLine($"SMS para {p.Celular} ({p.Nome}): seu código é {p.CodigoSms}");
        }

        string NovoDispositivo() => Guid.NewGuid().ToString("N")[..12];

        app.MapPost("/Pessoa/LoginToken/{cpf}/{token}", (string cpf, string token) =>
        {
            lock (trava)
            {
                var p = PorCpf(cpf);
                if (p == null)
                    return Results.Ok(new[] { new UsuarioInfo { Cadastrado = false, Nome = "Não cadastrado.", CnpjCpf = cpf } });
                if (p.Colaborador)
                    return Results.Ok(new[] { Info(p) });
                if (p.Dispositivo != null && p.Dispositivo != token)
                    return Results.Ok(new[] { new UsuarioInfo { Id = -1, Nome = p.Nome, CnpjCpf = p.CnpjCpf, Cadastrado = true, Validado = p.Validado, Assinado = p.Assinado } });
                if (p.Assinado && p.Dispositivo == null)
                    p.Dispositivo = NovoDispositivo();
                return Results.Ok(new[] { Info(p) });
            }
        });

        app.MapPost("/auth/login", (PessoaLogin login) =>
        {
            var p = PorCpf(login.Username ?? "");
            if (p == null || !p.Colaborador || p.Senha != login.Password || login.Token != dados.TokenAuth)
                return Results.Ok(new PessoaSessao { loginMsg = "Login ou senha inválidos" });
            return Results.Ok(new PessoaSessao { Id = p.Id, loginMsg = "LoginOk", username = p.CnpjCpf, fullName = p.Nome, phone = p.Celular, internalCode = p.Id, claims = new() { "colaborador" } });
        });

        app.MapPost("/Pessoa/CreatePessoaToken/{cpf}", (string cpf) =>
        {
            lock (trava)
            {
                var p = PorCpf(cpf);
                if (p == null || p.Colaborador)
                    return Results.NotFound();
                p.Assinado = true;
                p.Validado = false;
                p.Dispositivo = NovoDispositivo();
                EnviarSms(p);
                return Results.Ok(new[] { Info(p) });
            }
        });

        app.MapPost("/Pessoa/EnviarToken/{cpf}", (string cpf) =>
        {
            lock (trava)
            {
                var p = PorCpf(cpf);
                if (p == null || !p.Assinado)
                    return Results.Text("Pessoa sem acesso");
                EnviarSms(p);
                return Results.Text($"Token enviado com sucesso para {p.Celular}");
            }
        });

        app.MapPost("/Pessoa/ValidarToken/{id:int}/{codigo}/{tipo}", (int id, string codigo) =>
        {
            lock (trava)
            {
                var p = dados.Pessoas.FirstOrDefault(x => x.Id == id);
                if (p == null || p.CodigoSms == null || p.CodigoSms != codigo)
                    return Results.Text("false");
                p.Validado = true;
                p.CodigoSms = null;
                return Results.Text("true");
            }
        });

        app.MapPost("/Pessoa/ResetToken/{cpf}", (string cpf) =>
        {
            lock (trava)
            {
                var p = PorCpf(cpf);
                if (p == null || p.Colaborador)
                    return Results.NotFound();
                p.Dispositivo = NovoDispositivo();
                p.Validado = false;
                EnviarSms(p);
                return Results.Ok(Info(p));
            }
        });

        app.MapPost("/Pessoa/RemovePessoaToken/{id:int}", (int id) =>
        {
            lock (trava)
            {
                var p = dados.Pessoas.FirstOrDefault(x => x.Id == id);
                if (p == null)
                    return Results.Text("false");
                p.Assinado = p.Validado = false;
                p.Dispositivo = p.CodigoSms = null;
                return Results.Text("true");
            }
        });

        app.MapPost("/Pessoa/CreateMotorista/{nome}/{cpf}/{celular}/{municipioId:int}", (string nome, string cpf, string celular, int municipioId) =>
        {
            lock (trava)
            {
                if (!CpfValido(cpf))
                    return Results.Text("Cnpj/Cpf inválido");
                if (PorCpf(cpf) != null)
                    return Results.Text("Motorista já cadastrado");
                var p = new Pessoa { Id = dados.Pessoas.Max(x => x.Id) + 1, Nome = nome, CnpjCpf = cpf, Celular = celular, MunicipioId = municipioId, Menu = new() { 1 } };
                dados.Pessoas.Add(p);
                return Results.Text($"Motorista {p.Id} cadastrado com sucesso");
            }
        });

        app.MapGet("/Pessoa/GetMenuAcesso/{pessoaId:int}/{app}", (int pessoaId) =>
        {
            var p = dados.Pessoas.FirstOrDefault(x => x.Id == pessoaId);
            if (p == null)
                return Results.Ok(new List<MenuApp>());
            return Results.Ok(dados.Menus.Where(m => p.Menu.Contains(m.Id)).ToList());
        });

        app.MapGet("/Carga/GetByUser/{id:int}", (int id) =>
        {
            lock (trava)
                return Results.Ok(dados.Cargas.Where(c => c.CargaTran?.Any(t => t.MotoristaId == id) == true).ToList());
        });

        IResult Registrar(PostApp post)
        {
            lock (trava)
            {
                var carga = dados.Cargas.FirstOrDefault(c => c.Id == post.Id);
                if (carga == null || (post.ArquivoTipoId != 2 && post.ArquivoTipoId != 3))
                    return Results.NotFound();
                var arquivo = new ArquivoCarga
                {
                    Id = dados.Arquivos.Select(a => a.Id).DefaultIfEmpty(0).Max() + 1,
                    CargaId = carga.Id,
                    NomeArquivo = $"ticket_{(post.ArquivoTipoId == 2 ? "carga" : "descarga")}_{carga.Id}_{DateTime.Now:yyyyMMddHHmmss}.jpg",
                    Conteudo = post.Imagem
                };
                dados.Arquivos.Add(arquivo);
                carga.CargaTransacoes ??= new();
                var transacao = new CargaTransacao
                {
                    Id = carga.CargaTransacoes.Select(t => t.Id).DefaultIfEmpty(0).Max() + 1,
                    CargaDadoId = carga.Id, LocalId = post.LocalId, EmpresaId = post.EmpresaId,
                    TransacaoTipoId = post.ArquivoTipoId == 2 ? 1 : 2, Quantidade = post.Quantidade,
                    ArquivoId = arquivo.Id, Usuario = post.Usuario,
                    Observacao = $"Lat {post.Latitude} Lon {post.Longitude}"
                };
                carga.CargaTransacoes.Add(transacao);
                return Results.Ok(new GetMsgCarga { Id = transacao.Id, Mensagem = "Transação registrada" });
            }
        }

        app.MapPost("/Arquivo/PostApp", (PostApp post) => Registrar(post));
        app.MapPost("/api/PostApp/Carga", (PostApp post) => Registrar(post));

        app.MapGet("/arquivo/get/{id:int}", (int id) =>
        {
            lock (trava)
                return Results.Ok(dados.Arquivos.Where(a => a.CargaId == id).Select(a => new Arquivos { Id = a.Id, NomeArquivo = a.NomeArquivo }).ToList());
        });

        app.MapGet("/arquivo/getfileid/{id:int}", (int id) =>
        {
            var a = dados.Arquivos.FirstOrDefault(x => x.Id == id);
            return a == null ? Results.NotFound() : Results.Bytes(Convert.FromBase64String(a.Conteudo ?? ""), "application/octet-stream", a.NomeArquivo);
        });

        app.MapPost("/Email/Send", (EmailMesage email) =>
        {
            if (email?.Destinatarios == null || email.Destinatarios.Count == 0 || email.Destinatarios.Any(d => string.IsNullOrEmpty(d.Email)))
                return Results.BadRequest();
            lock (trava)
                dados.EmailsEnviados.Add(email);
            Console.WriteLine($"E-mail para {string.Join(", ", email.Destinatarios.Select(d => d.Email))}: {email.Assunto}");
            return Results.Ok();
        });

        app.MapGet("/Email/GetEmailSuporteByChave/{chave}", (string chave) =>
            dados.EmailsSuporte.TryGetValue(chave, out var email) ? Results.Text(email) : Results.NotFound());

        app.MapGet("/Blog/GetCategorias", () => Results.Ok(dados.BlogCategorias));

        // Reads only the key and the query coordinate. It ignores api-version and any unit
        // setting, and it always answers with the seeded readings of the nearest station, so every
        // point near one station gets the same numbers. Azure Maps reports the conditions at the
        // point itself.
        app.MapGet("/weather/currentConditions/json", (string query, HttpRequest req) =>
        {
            if (req.Query["subscription-key"] != dados.ChaveTempo)
                return Results.Unauthorized();
            if (!Coordenada(query, out var lat, out var lon) || dados.Estacoes.Count == 0)
                return Results.BadRequest();
            // Nearest means the least squared difference in degrees, not the distance on the
            // sphere. Seen from (-22.9, -47.06), a station at (-23.3, -47.06) scores 0.16 and
            // beats one at (-22.9, -47.5), which scores 0.1936.
            var e = dados.Estacoes.MinBy(x => Distancia(x.Latitude, x.Longitude, lat, lon));
            WeatherModelNew.Valor V(double v, string u) => new() { value = v, unit = u };
            return Results.Ok(new WeatherModelNew
            {
                results = new()
                {
                    new()
                    {
                        phrase = e.phrase, temperature = V(e.temperature, "C"), apparentTemperature = V(e.apparentTemperature, "C"),
                        windChillTemperature = V(e.windChillTemperature, "C"), dewPoint = V(e.dewPoint, "C"), relativeHumidity = e.relativeHumidity,
                        wind = new() { speed = V(e.wind, "km/h") }, windGust = new() { speed = V(e.windGust, "km/h") },
                        uvIndex = e.uvIndex, uvIndexPhrase = e.uvIndexPhrase, visibility = V(e.visibility, "km"),
                        obstructionsToVisibility = e.obstructionsToVisibility, pressure = V(e.pressure, "mb"),
                        pressureTendency = new() { localizedDescription = e.pressureTendency }
                    }
                }
            });
        });

        // Ignores format and every other parameter and always answers in JSON. The place is the
        // seeded city nearest by the same squared-degree measure, place_id is always 1 and country
        // is always Brasil. Nominatim looks up the actual place at the point and gives each place
        // its own id.
        app.MapGet("/reverse", (string lat, string lon) =>
        {
            if (!Coordenada(lat + "," + lon, out var la, out var lo) || dados.Cidades.Count == 0)
                return Results.BadRequest();
            var c = dados.Cidades.MinBy(x => Distancia(x.Latitude, x.Longitude, la, lo));
            return Results.Ok(new { place_id = 1, lat, lon, display_name = $"{c.Town}, {c.State}, Brasil", address = new { town = c.Town, state = c.State, country = "Brasil" } });
        });

        return app;
    }

    static bool CredencialValida(HttpRequest req, Dados dados)
    {
        var valor = req.Headers.Authorization.ToString();
        if (!valor.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            return false;
        try
        {
            var partes = Encoding.UTF8.GetString(Convert.FromBase64String(valor[6..].Trim())).Split(':', 2);
            return partes.Length == 2 && partes[0] == dados.Credencial.Usuario && partes[1] == dados.Credencial.Senha;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    /// <summary>Checks the two check digits of an 11-digit CPF.</summary>
    public static bool CpfValido(string cpf)
    {
        if (cpf == null || cpf.Length != 11 || !cpf.All(char.IsDigit) || cpf.Distinct().Count() == 1)
            return false;
        int Digito(int n)
        {
            int soma = 0;
            for (int i = 0; i < n; i++)
                soma += (cpf[i] - '0') * (n + 1 - i);
            int resto = soma * 10 % 11;
            return resto == 10 ? 0 : resto;
        }
        return Digito(9) == cpf[9] - '0' && Digito(10) == cpf[10] - '0';
    }

    static bool Coordenada(string texto, out double lat, out double lon)
    {
        lat = lon = 0;
        var partes = (texto ?? "").Split(',');
        return partes.Length == 2
            && double.TryParse(partes[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
            && double.TryParse(partes[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
    }

    static double Distancia(double lat1, double lon1, double lat2, double lon2) =>
        (lat1 - lat2) * (lat1 - lat2) + (lon1 - lon2) * (lon1 - lon2);
}
