// Stand-in for the phone's screen and touch: starts the app through its own MauiProgram and App,
// gives the window and each page shown a trivial handler (no rendering), answers the app's
// dialogs from the user's input, prints the visible texts of the page on top and takes typed
// commands. The tests drive the app through the same class.
using System.Globalization;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;
using SolmeVo.Api;

namespace SolmeVo.Host;

/// <summary>A dialog the app opened and waits on: an alert (buttons) or a prompt (text).</summary>
public class Dialogo
{
    public string Titulo, Mensagem, Aceitar, Cancelar;
    public bool Pergunta;
    public readonly TaskCompletionSource<string> Resposta = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public override string ToString() =>
        $"** {Titulo}: {Mensagem}" + (Pergunta ? " [texto]" : "") + (Aceitar != null ? $" [{Aceitar}]" : "") + (Cancelar != null ? $" [{Cancelar}]" : "");
}

class ManipuladorJanela : ElementHandler<IWindow, object>
{
    public ManipuladorJanela() : base(new PropertyMapper<IWindow, ManipuladorJanela>()) { }
    /// <summary>
    /// The platform element is a bare object, so nothing is drawn, whereas a MAUI window handler on
    /// a phone creates a native window.
    /// </summary>
    protected override object CreatePlatformElement() => new object();
}

class ManipuladorPagina : ViewHandler<IView, object>
{
    /// <summary>
    /// The property mapper is empty, so no property of the view reaches anything native.
    /// </summary>
    public ManipuladorPagina() : base(new PropertyMapper<IView, ManipuladorPagina>()) { }
    /// <summary>
    /// The platform view is a bare object, whereas MAUI's handlers on a phone create native views
    /// that render the page.
    /// </summary>
    protected override object CreatePlatformView() => new object();
}

/// <summary>The app's services, plus the dialog delegates that MAUI looks up by key.</summary>
class Servicos : IServiceProvider, IKeyedServiceProvider
{
    readonly IServiceProvider _app;
    readonly Telefone _telefone;
    public Servicos(IServiceProvider app, Telefone telefone) { _app = app; _telefone = telefone; }
    public object GetService(Type serviceType) => _app.GetService(serviceType);
    public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"{serviceType} {serviceKey}");

    public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
    {
        "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)(async (p, a) =>
            await _telefone.Abrir(new Dialogo { Titulo = a.Title, Mensagem = a.Message, Aceitar = a.Accept, Cancelar = a.Cancel }) is string r && a.Accept != null && r == a.Accept),
        "Microsoft.Maui.Controls.DisplayPrompt" => (Func<Page, PromptArguments, Task<string>>)(async (p, a) =>
        {
            var r = await _telefone.Abrir(new Dialogo { Titulo = a.Title, Mensagem = a.Message, Aceitar = a.Accept, Cancelar = a.Cancel, Pergunta = true });
            return r == a.Cancel ? null : r;
        }),
        _ => (_app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey)
    };
}

public class Telefone
{
    public const string Ajuda = "Comandos: toque TEXTO [#n] | digite CAMPO = TEXTO | marque | chave | escolha CAMPO = OPÇÃO | aba NOME | voltar | responda TEXTO | rede on|off | aguarde SEGUNDOS | sair";

    static ThreadPrincipal _principal;
    /// <summary>The app started last: the toolkit's toasts go to its screen.</summary>
    static Telefone _atual;
    public ThreadPrincipal Principal => _principal;
    public readonly Opcoes Opcoes;
    public readonly Conexao Conexao;
    public readonly Relatos Relatos = new();
    /// <summary>Toasts and what the phone reported (vibration, map, launcher), with when they came.</summary>
    public readonly List<(DateTime quando, string texto)> Toasts = new();
    public readonly List<Dialogo> Dialogos = new();
    public Application App { get; private set; }
    public Window Janela { get; private set; }
    MauiContext _contexto;
    Page _topo;

    Telefone(Opcoes o)
    {
        Opcoes = o;
        Conexao = new Conexao(o.Offline);
    }

    /// <summary>Starts the app as a phone does: App, its window, handlers, Created and Activated.</summary>
    public static Telefone Iniciar(Opcoes o)
    {
        // The culture is fixed to pt-BR for the process and for the main thread, whereas on a
        // phone it follows the device's language settings.
        var pt = new CultureInfo("pt-BR");
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = pt;
        _principal ??= new ThreadPrincipal();
        _principal.PararTemporizadores();
        var t = new Telefone(o);
        _principal.Erro = e => Console.Error.WriteLine("Erro no app: " + e);
        Essentials.Instalar(o, _principal, t.Conexao, t.Relatos);
        if (_atual == null)
            Toast.Shown += toast => { lock (_atual.Toasts) _atual.Toasts.Add((DateTime.Now, "(toast) " + toast.Text)); };
        _atual = t;
        _principal.Invocar(() =>
        {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = pt;
            var mauiApp = MauiProgram.CreateMauiApp();
            t._contexto = new MauiContext(new Servicos(mauiApp.Services, t));
            t.App = (Application)mauiApp.Services.GetRequiredService<IApplication>();
            t.Janela = (Window)((IApplication)t.App).CreateWindow(new ActivationState(t._contexto));
            var manipulador = new ManipuladorJanela();
            manipulador.SetMauiContext(t._contexto);
            t.Janela.Handler = manipulador;
            ((IWindow)t.Janela).Created();
            ((IWindow)t.Janela).Activated();
            t.Atualizar();
        });
        return t;
    }

    /// <summary>Starts the API stand-in in-process when nothing listens on its port.</summary>
    public static async Task<IAsyncDisposable> GarantirApi()
    {
        var uri = new Uri(ApiStandIn.Endereco);
        try
        {
            using var tcp = new TcpClient();
            await tcp.ConnectAsync(uri.Host, uri.Port);
            return new Nada();
        }
        catch (SocketException)
        {
            var api = ApiStandIn.Create(Array.Empty<string>());
            await api.StartAsync();
            return api;
        }
    }

    class Nada : IAsyncDisposable { public ValueTask DisposeAsync() => ValueTask.CompletedTask; }

    internal Task<string> Abrir(Dialogo d)
    {
        // As on a phone, a dialog can only be opened from the main thread.
        if (!_principal.EhPrincipal)
            throw new InvalidOperationException("Diálogo aberto fora da thread principal.");
        lock (Dialogos) Dialogos.Add(d);
        return d.Resposta.Task;
    }

    /// <summary>The page on top: a modal, else the shell's or navigation page's current page.</summary>
    Page Topo()
    {
        var modais = Janela.Navigation.ModalStack;
        Page p = modais.Count > 0 ? modais[^1] : Janela.Page;
        if (p is Shell shell)
        {
            var secao = shell.CurrentItem?.CurrentItem;
            if (secao != null && secao.Navigation.NavigationStack.Count > 1)
                return secao.Navigation.NavigationStack[^1];
            var conteudo = secao?.CurrentItem;
            return conteudo == null ? shell : (Page)((IShellContentController)conteudo).GetOrCreateContent();
        }
        if (p is NavigationPage nav)
            return nav.CurrentPage;
        return p;
    }

    /// <summary>Gives each page shown a handler and sends Appearing/Disappearing as it changes.</summary>
    void Atualizar()
    {
        var paginas = new List<Page> { Janela.Page };
        paginas.AddRange(Janela.Navigation.ModalStack);
        var topo = Topo();
        paginas.Add(topo);
        foreach (var p in paginas.Where(p => p != null && p.Handler == null))
        {
            var h = new ManipuladorPagina();
            h.SetMauiContext(_contexto);
            p.Handler = h;
        }
        if (topo != _topo)
        {
            if (_topo != null && _topo != Janela.Page && _topo.Parent != null)
                _topo.SendDisappearing();
            _topo = topo;
            topo.SendAppearing();
        }
    }

    /// <summary>Waits until the app has been quiet for half a second (at most 15 s).</summary>
    public void Aguardar()
    {
        var fim = DateTime.Now.AddSeconds(15);
        while (DateTime.Now < fim)
        {
            _principal.Invocar(Atualizar);
            var antes = Interlocked.Read(ref _principal.Executadas);
            Thread.Sleep(500);
            if (Interlocked.Read(ref _principal.Executadas) == antes && _principal.Pendentes == 0)
                break;
        }
    }

    /// <summary>Waits until the screen shows the text (at most 15 s); false when it never does.</summary>
    public bool AguardarTexto(string texto, int segundos = 15)
    {
        var fim = DateTime.Now.AddSeconds(segundos);
        while (DateTime.Now < fim)
        {
            if (Tela().Contains(texto))
                return true;
            Thread.Sleep(100);
        }
        return false;
    }

    /// <summary>The page on top as text: labels, entries, buttons, tappable items, toasts, dialogs.</summary>
    public string Tela() => _principal.Invocar(() =>
    {
        Atualizar();
        var sb = new StringBuilder();
        var topo = Topo();
        sb.AppendLine($"=== {topo.GetType().Name}{(string.IsNullOrEmpty(topo.Title) ? "" : " - " + topo.Title)} ===");
        if (Janela.Page is Shell shell && Janela.Navigation.ModalStack.Count == 0)
            sb.AppendLine("abas: " + string.Join(" | ", shell.Items.SelectMany(i => i.Items).Select(s => s == shell.CurrentItem.CurrentItem ? $"[{s.Title}]" : s.Title)));
        if (topo.ToolbarItems.Count > 0)
            sb.AppendLine("barra: " + string.Join(" | ", topo.ToolbarItems.Select((t, i) => $"<{t.Text ?? "barra " + (i + 1)}>")));
        int icones = 0;
        foreach (var (elemento, toque) in Visiveis(topo, null))
        {
            var linha = Descrever(elemento, toque, ref icones);
            if (linha != null)
                sb.AppendLine(linha);
        }
        lock (Toasts)
        {
            while (Relatos.Eventos.TryDequeue(out var evento))
                Toasts.Add((DateTime.Now, "(telefone) " + evento));
            Toasts.RemoveAll(t => DateTime.Now - t.quando > TimeSpan.FromSeconds(4));
            Toasts.ForEach(t => sb.AppendLine(t.texto));
        }
        lock (Dialogos)
            if (Dialogos.Count > 0)
                sb.AppendLine(Dialogos[0].ToString());
        return sb.ToString();
    });

    static IEnumerable<(Element, View)> Visiveis(Element e, View toque)
    {
        if (e is VisualElement v && !v.IsVisible)
            yield break;
        if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            toque = view;
        yield return (e, toque);
        foreach (var filho in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
            foreach (var x in Visiveis(filho, toque))
                yield return x;
    }

    static string Descrever(Element e, View toque, ref int icones)
    {
        string Marcar(string t) => toque != null ? $"<{t}>" : t;
        switch (e)
        {
            case Label l when !string.IsNullOrEmpty(l.Text ?? l.FormattedText?.ToString()):
                return Marcar(l.Text ?? l.FormattedText.ToString());
            case Entry en:
                return $"[{en.Placeholder}: {en.Text}]";
            case Button b:
                return $"({b.Text}{(b.IsEnabled ? "" : ", desativado")})";
            case CheckBox c:
                return c.IsChecked ? "[x]" : "[ ]";
            case Switch s:
                return s.IsToggled ? "(chave ligada)" : "(chave desligada)";
            case WebView w:
                return $"[web: {(w.Source as UrlWebViewSource)?.Url}]";
            case Picker p:
                return $"[{p.Title}: {p.SelectedItem} | opções: {string.Join(", ", p.ItemsSource?.Cast<object>() ?? p.Items)}]";
            case Image when toque != null && !Visiveis(toque, null).Any(x => x.Item1 is Label { Text.Length: > 0 }):
                return $"<ícone {++icones}>";
            default:
                return null;
        }
    }

    /// <summary>Runs one typed command and says what it did.</summary>
    public string Executar(string linha)
    {
        linha = linha.Trim();
        var espaco = linha.IndexOf(' ');
        var verbo = (espaco < 0 ? linha : linha[..espaco]).ToLowerInvariant();
        var resto = espaco < 0 ? "" : linha[(espaco + 1)..].Trim();
        try
        {
            switch (verbo)
            {
                case "toque" or "tap":
                    var n = 1;
                    var marca = resto.LastIndexOf(" #", StringComparison.Ordinal);
                    if (marca > 0 && int.TryParse(resto[(marca + 2)..], out n))
                        resto = resto[..marca];
                    return Tocar(resto, n == 0 ? 1 : n);
                case "digite" or "type":
                    var partes = resto.Split('=', 2);
                    return Digitar(partes[0].Trim(), partes.Length > 1 ? partes[1].Trim() : "");
                case "marque" or "check":
                    return Na<CheckBox>(c => c.IsChecked = !c.IsChecked, "caixa");
                case "chave" or "switch":
                    return Na<Switch>(s => s.IsToggled = !s.IsToggled, "chave");
                case "escolha" or "pick":
                    var p = resto.Split('=', 2);
                    return Escolher(p[0].Trim(), p.Length > 1 ? p[1].Trim() : "");
                case "aba" or "tab":
                    return Aba(resto);
                case "voltar" or "back":
                    return Voltar();
                case "responda" or "answer":
                    return Responder(resto);
                case "rede" or "network":
                    _principal.Invocar(() => Conexao.Mudar(resto is "on" or "ligada"));
                    return "rede " + resto;
                case "aguarde" or "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(resto, CultureInfo.InvariantCulture)));
                    return "";
                default:
                    return "Comando desconhecido. " + Ajuda;
            }
        }
        catch (Exception e)
        {
            return "Erro: " + e.Message;
        }
    }

    public string Tocar(string texto, int n = 1) => _principal.Invocar(() =>
    {
        var topo = Topo();
        var barra = topo.ToolbarItems.Select((t, i) => (t, nome: t.Text ?? "barra " + (i + 1))).FirstOrDefault(x => x.nome == texto).t;
        if (barra != null)
        {
            ((IMenuItemController)barra).Activate();
            return "tocou " + texto;
        }
        int icones = 0, achados = 0;
        foreach (var (e, toque) in Visiveis(topo, null))
        {
            var descricao = Descrever(e, toque, ref icones);
            var nome = e is Button bt ? bt.Text : descricao?.Trim('<', '>').Trim();
            if (descricao == null || nome != texto.Trim() || ++achados < n)
                continue;
            if (e is Button b)
            {
                if (!b.IsEnabled)
                    return texto + " está desativado";
                ((IButtonController)b).SendClicked();
                return "tocou " + texto;
            }
            if (toque == null)
                return texto + " não é tocável";
            if (!toque.IsEnabled || !((VisualElement)e).IsEnabled)
                return texto + " está desativado";
            foreach (var g in toque.GestureRecognizers.OfType<TapGestureRecognizer>())
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(g, new object[] { toque, null });
            return "tocou " + texto;
        }
        return $"não há \"{texto}\" na tela";
    });

    /// <summary>The visible elements of that type on the page on top.</summary>
    IEnumerable<T> NaTela<T>() => Visiveis(Topo(), null).Select(x => x.Item1).OfType<T>();

    public string Digitar(string campo, string texto) => _principal.Invocar(() =>
    {
        var entry = NaTela<Entry>().FirstOrDefault(e => e.Placeholder == campo);
        if (entry == null)
            return $"não há campo \"{campo}\"";
        entry.Text = texto;
        return $"digitou em {campo}";
    });

    string Na<T>(Action<T> acao, string nome) where T : VisualElement => _principal.Invocar(() =>
    {
        var alvo = NaTela<T>().FirstOrDefault();
        if (alvo == null)
            return $"não há {nome} na tela";
        acao(alvo);
        return $"{nome} alterada";
    });

    string Escolher(string campo, string opcao) => _principal.Invocar(() =>
    {
        var picker = NaTela<Picker>().FirstOrDefault(p => p.Title == campo);
        if (picker == null)
            return $"não há \"{campo}\"";
        var itens = picker.ItemsSource?.Cast<object>().ToList() ?? picker.Items.Cast<object>().ToList();
        var i = itens.FindIndex(x => x?.ToString() == opcao);
        if (i < 0)
            return $"\"{opcao}\" não é opção";
        picker.SelectedIndex = i;
        return "escolheu " + opcao;
    });

    public string Aba(string nome) => _principal.Invocar(() =>
    {
        if (Janela.Page is not Shell shell)
            return "não há abas";
        var secao = shell.Items.SelectMany(i => i.Items).FirstOrDefault(s => s.Title == nome);
        if (secao == null)
            return $"não há aba \"{nome}\"";
        shell.CurrentItem.CurrentItem = secao;
        return "aba " + nome;
    });

    public string Voltar() => _principal.Invocar(() =>
    {
        if (Janela.Navigation.ModalStack.Count > 0)
            Janela.Navigation.PopModalAsync();
        else if (Janela.Page is Shell shell && shell.CurrentItem.CurrentItem.Navigation.NavigationStack.Count > 1)
            shell.CurrentItem.CurrentItem.Navigation.PopAsync();
        else if (Janela.Page is NavigationPage nav && nav.Navigation.NavigationStack.Count > 1)
            nav.PopAsync();
        else
            return "nada para voltar";
        return "voltou";
    });

    /// <summary>Answers the oldest open dialog: a button's text, or the text typed into a prompt.</summary>
    public string Responder(string resposta)
    {
        Dialogo d;
        lock (Dialogos)
        {
            if (Dialogos.Count == 0)
                return "não há diálogo aberto";
            d = Dialogos[0];
            if (!d.Pergunta && resposta != d.Aceitar && resposta != d.Cancelar)
                return $"responda {d.Aceitar ?? d.Cancelar}{(d.Aceitar != null ? " ou " + d.Cancelar : "")}";
            Dialogos.RemoveAt(0);
        }
        _principal.Invocar(() => d.Resposta.SetResult(resposta));
        return "respondeu " + resposta;
    }
}
