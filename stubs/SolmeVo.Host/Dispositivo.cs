// Stand-in for the phone's device services (Essentials) and its main thread. Each piece does what
// a phone would do with the settings a phone's user chooses (Opcoes): preferences kept in a JSON
// file, connection, folders, position, camera, vibration, maps and the launcher.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using HarmonyLib;
using Microsoft.Maui.Dispatching;

namespace SolmeVo.Host;

/// <summary>What the phone's user chose: connection, permissions, position, the camera's photo.</summary>
public class Opcoes
{
    public bool Offline { get; set; }
    public bool LocalizacaoNegada { get; set; }
    public bool CameraNegada { get; set; }
    public double Latitude { get; set; } = -22.9056;
    public double Longitude { get; set; } = -47.0608;
    public string Foto { get; set; }
    public string Pasta { get; set; } = Path.Combine(Path.GetTempPath(), "solmevo-telefone");

    public static Opcoes DeArgs(string[] args)
    {
        var o = new Opcoes();
        for (int i = 0; i < args.Length; i++)
        {
            string Valor() => args[++i];
            switch (args[i])
            {
                case "--offline": o.Offline = true; break;
                case "--sem-localizacao": o.LocalizacaoNegada = true; break;
                case "--sem-camera": o.CameraNegada = true; break;
                case "--posicao":
                    var p = Valor().Split(',');
                    o.Latitude = double.Parse(p[0], System.Globalization.CultureInfo.InvariantCulture);
                    o.Longitude = double.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "--foto": o.Foto = Path.GetFullPath(Valor()); break;
                case "--pasta": o.Pasta = Path.GetFullPath(Valor()); break;
            }
        }
        return o;
    }
}

/// <summary>The phone's main thread: one thread running the queued work, with timers.</summary>
public class ThreadPrincipal : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> _fila = new();
    readonly Thread _thread;
    public long Executadas;
    public Action<Exception> Erro;

    public ThreadPrincipal()
    {
        _thread = new Thread(Laco) { IsBackground = true, Name = "main" };
        _thread.Start();
    }

    void Laco()
    {
        SetSynchronizationContext(this);
        foreach (var acao in _fila.GetConsumingEnumerable())
        {
            try { acao(); }
            catch (Exception e) { Erro?.Invoke(e); }
            Interlocked.Increment(ref Executadas);
        }
    }

    public int Pendentes => _fila.Count;
    public bool EhPrincipal => Thread.CurrentThread == _thread;
    public override void Post(SendOrPostCallback d, object state) => _fila.Add(() => d(state));
    public override void Send(SendOrPostCallback d, object state) => Invocar(() => d(state));

    public T Invocar<T>(Func<T> f)
    {
        if (EhPrincipal)
            return f();
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        _fila.Add(() => { try { tcs.SetResult(f()); } catch (Exception e) { tcs.SetException(e); } });
        return tcs.Task.GetAwaiter().GetResult();
    }

    public void Invocar(Action a) => Invocar(() => { a(); return 0; });

    public bool IsDispatchRequired => !EhPrincipal;
    public bool Dispatch(Action action) { _fila.Add(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => _fila.Add(action));
        return true;
    }
    readonly List<Temporizador> _temporizadores = new();
    public IDispatcherTimer CreateTimer()
    {
        var t = new Temporizador(this);
        lock (_temporizadores) _temporizadores.Add(t);
        return t;
    }

    /// <summary>Stops every timer, as when the app is closed before another start.</summary>
    public void PararTemporizadores()
    {
        lock (_temporizadores)
        {
            _temporizadores.ForEach(t => t.Stop());
            _temporizadores.Clear();
        }
    }
    public IDispatcher GetForCurrentThread() => this;

    /// <summary>How many timers are running now.</summary>
    public int TemporizadoresAtivos { get { lock (_temporizadores) return _temporizadores.Count(t => t.IsRunning); } }

    class Temporizador : IDispatcherTimer
    {
        readonly ThreadPrincipal _principal;
        Timer _timer;
        public Temporizador(ThreadPrincipal principal) => _principal = principal;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            _timer = new Timer(_ => _principal.Dispatch(() =>
            {
                if (!IsRunning)
                    return;
                if (!IsRepeating)
                    Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, Interval);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}

/// <summary>Preferences kept in a JSON file, so a second start remembers the session.</summary>
public class Preferencias : IPreferences
{
    readonly string _arquivo;
    readonly Dictionary<string, JsonElement> _valores;

    /// <summary>
    /// Every member ignores sharedName, so all shared stores read and write this one file, unlike
    /// Preferences, which keeps each sharedName in a store of its own.
    /// </summary>
    public Preferencias(string arquivo)
    {
        _arquivo = arquivo;
        _valores = File.Exists(arquivo)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(arquivo))
            : new();
    }

    void Salvar() => File.WriteAllText(_arquivo, JsonSerializer.Serialize(_valores));
    public bool ContainsKey(string key, string sharedName = null) { lock (_valores) return _valores.ContainsKey(key); }
    public void Remove(string key, string sharedName = null) { lock (_valores) { _valores.Remove(key); Salvar(); } }
    public void Clear(string sharedName = null) { lock (_valores) { _valores.Clear(); Salvar(); } }

    public void Set<T>(string key, T value, string sharedName = null)
    {
        lock (_valores)
        {
            if (value == null)
                _valores.Remove(key);
            else
                _valores[key] = JsonSerializer.SerializeToElement(value);
            Salvar();
        }
    }

    /// <summary>
    /// Any type that JSON can hold is accepted here, while Preferences supports only a fixed set of
    /// simple types and throws for any other.
    /// </summary>
    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        lock (_valores)
            return _valores.TryGetValue(key, out var v) ? v.Deserialize<T>() : defaultValue;
    }
}

public class Conexao : IConnectivity
{
    NetworkAccess _acesso;
    public Conexao(bool offline) => _acesso = offline ? NetworkAccess.None : NetworkAccess.Internet;
    public IEnumerable<ConnectionProfile> ConnectionProfiles => _acesso == NetworkAccess.Internet ? new[] { ConnectionProfile.WiFi } : Array.Empty<ConnectionProfile>();
    public NetworkAccess NetworkAccess => _acesso;
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

    public void Mudar(bool online)
    {
        _acesso = online ? NetworkAccess.Internet : NetworkAccess.None;
        ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(_acesso, ConnectionProfiles));
    }
}

public class Pastas : IFileSystem
{
    readonly string _raiz;
    public Pastas(string raiz) => _raiz = raiz;
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(_raiz, "cache")).FullName;
    public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(_raiz, "dados")).FullName;
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

public class Gps : IGeolocation
{
    readonly Opcoes _o;
    public Gps(Opcoes o) => _o = o;
    /// <summary>
    /// Foreground listening never starts here. StartListeningForegroundAsync gives false, and
    /// LocationChanged and ListeningFailed are never raised, while the platform service reports
    /// position changes as they come.
    /// </summary>
    public bool IsListeningForeground => false;
    public bool IsEnabled => true;
    public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged;
    public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed;
    /// <summary>
    /// The last known location is always the configured position stamped with the current time,
    /// never null, while the platform can give null when it has no fix.
    /// </summary>
    public Task<Location> GetLastKnownLocationAsync() => GetLocationAsync(null, default);
    /// <summary>
    /// The request's accuracy and timeout and the cancellation token are ignored. A denied
    /// permission throws at the call itself rather than inside the returned task.
    /// </summary>
    public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) =>
        _o.LocalizacaoNegada ? throw new PermissionException("Localização negada") : Task.FromResult(new Location(_o.Latitude, _o.Longitude) { Timestamp = DateTimeOffset.Now });
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);
    public void StopListeningForeground() { }
}

/// <summary>The camera returns the image file chosen in the settings.</summary>
public class Camera : IMediaPicker
{
    readonly Opcoes _o;
    public Camera(Opcoes o) => _o = o;
    public bool IsCaptureSupported => true;
    /// <summary>
    /// CameraNegada is not checked here, so a configured photo comes back even when camera
    /// permission is set as denied. With no photo configured, or with a path that does not exist,
    /// the result is null, as a cancelled capture would give.
    /// </summary>
    public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) =>
        Task.FromResult(_o.Foto != null && File.Exists(_o.Foto) ? new FileResult(_o.Foto) : null);
    public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => CapturePhotoAsync(options);
    public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => Task.FromResult(new List<FileResult>());
    public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);
    public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => Task.FromResult(new List<FileResult>());
    public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);
}

/// <summary>Vibration, maps and the launcher report what they were asked to do.</summary>
public class Relatos : IVibration, IMap, ILauncher
{
    public readonly ConcurrentQueue<string> Eventos = new();
    public bool IsSupported => true;
    public void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));
    public void Vibrate(TimeSpan duration) => Eventos.Enqueue($"vibrou {duration.TotalSeconds:0.#} s");
    public void Cancel() { }

    public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
    {
        Eventos.Enqueue(FormattableString.Invariant($"mapa aberto em {latitude},{longitude} ({options?.Name})"));
        return Task.CompletedTask;
    }
    public Task OpenAsync(Placemark placemark, MapLaunchOptions options) => OpenAsync(placemark.Location?.Latitude ?? 0, placemark.Location?.Longitude ?? 0, options);
    public Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options) { OpenAsync(latitude, longitude, options); return Task.FromResult(true); }
    public Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options) { OpenAsync(placemark, options); return Task.FromResult(true); }

    /// <summary>
    /// Every URI counts as openable, and opening one only records it in Eventos; nothing is
    /// launched.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { Eventos.Enqueue($"abriu {uri}"); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        Eventos.Enqueue($"abriu o arquivo {request.File.FullPath} ({new FileInfo(request.File.FullPath).Length} bytes)");
        return Task.FromResult(true);
    }
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

/// <summary>An Android phone.</summary>
public class Aparelho : IDeviceInfo
{
    public string Model => "Telefone";
    public string Manufacturer => "Stand-in";
    public string Name => "Telefone do motorista";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Physical;
}

/// <summary>The phone's sizes for the named font sizes (Small, Caption, Title...).</summary>
public class TamanhosFonte : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
    /// <summary>
    /// Fixed sizes for every element and platform; targetElementType and useOldSizes are ignored.
    /// </summary>
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
        NamedSize.Caption => 12, NamedSize.Title => 24, NamedSize.Subtitle => 20, NamedSize.Header => 18,
        _ => 14
    };
}

/// <summary>
/// Plugs the stand-ins into Essentials through its internal SetDefault/SetCurrent members, and
/// patches with Harmony what the portable build throws on and offers no hook for.
/// </summary>
public static class Essentials
{
    public static Opcoes Opcoes;
    static bool _patched;

    public static void Instalar(Opcoes o, ThreadPrincipal principal, Conexao conexao, Relatos relatos)
    {
        Opcoes = o;
        Directory.CreateDirectory(o.Pasta);
        Definir(typeof(Preferences), "SetDefault", new Preferencias(Path.Combine(o.Pasta, "preferencias.json")));
        Definir(typeof(Connectivity), "SetCurrent", conexao);
        Definir(typeof(FileSystem), "SetCurrent", new Pastas(o.Pasta));
        Definir(typeof(Geolocation), "SetDefault", new Gps(o));
        Definir(typeof(MediaPicker), "SetDefault", new Camera(o));
        Definir(typeof(Vibration), "SetDefault", relatos);
        Definir(typeof(Map), "SetDefault", relatos);
        Definir(typeof(Launcher), "SetDefault", relatos);
        Definir(typeof(DeviceInfo), "SetCurrent", new Aparelho());
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { (Func<bool>)(() => principal.EhPrincipal), (Action<Action>)(a => principal.Dispatch(a)) });
        DispatcherProvider.SetCurrent(principal);
        DependencyService.Register<Microsoft.Maui.Controls.Internals.IFontNamedSizeService, TamanhosFonte>();
        if (_patched)
            return;
        _patched = true;
        var harmony = new Harmony("solmevo.host");
        var basePermissao = typeof(Permissions.BasePlatformPermission);
        harmony.Patch(basePermissao.GetMethod("CheckStatusAsync"), prefix: new HarmonyMethod(typeof(Essentials), nameof(Permissao)));
        harmony.Patch(basePermissao.GetMethod("RequestAsync"), prefix: new HarmonyMethod(typeof(Essentials), nameof(Permissao)));
        harmony.Patch(typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.NonPublic | BindingFlags.Instance),
            prefix: new HarmonyMethod(typeof(Essentials), nameof(AbrirArquivo)));
        harmony.Patch(typeof(VisualElement).GetProperty(nameof(VisualElement.IsLoaded)).GetMethod,
            prefix: new HarmonyMethod(typeof(Essentials), nameof(Carregada)));
    }

    /// <summary>A page is loaded, as on a phone, once it is in a window and has its handler.</summary>
    static bool Carregada(VisualElement __instance, ref bool __result)
    {
        if (__instance is not Page)
            return true;
        __result = __instance.Window != null && __instance.Handler != null;
        return false;
    }

    static void Definir(Type tipo, string metodo, object implementacao) =>
        tipo.GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { implementacao });

    /// <summary>
    /// Answers without asking: the status comes straight from Opcoes for RequestAsync as for
    /// CheckStatusAsync, so no prompt is ever shown, and any permission other than location and
    /// camera is granted.
    /// </summary>
    static bool Permissao(Permissions.BasePlatformPermission __instance, ref Task<PermissionStatus> __result)
    {
        bool negada = __instance switch
        {
            Permissions.LocationWhenInUse or Permissions.LocationAlways => Opcoes.LocalizacaoNegada,
            Permissions.Camera => Opcoes.CameraNegada,
            _ => false
        };
        __result = Task.FromResult(negada ? PermissionStatus.Denied : PermissionStatus.Granted);
        return false;
    }

    static bool AbrirArquivo(FileBase __instance, ref Task<Stream> __result)
    {
        __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
        return false;
    }
}
