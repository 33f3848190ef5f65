/*
 * Backs a home screen. The constructor builds a greeting and a date line from the stored "Nome"
 * preference, and GetWebView loads blog categories through SHome. When any category has blogs,
 * those categories fill retWebViews and WebViews is shown. Otherwise PrevTempo is shown and
 * GetTempo fetches a forecast and a place name, using the device position when location permission
 * is granted and fixed default coordinates when it is not. RefreshBtn is raised while a load runs
 * and cleared after a one- or five-second delay, and ItemTapped opens a VWApp page for a tapped
 * Blog.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using SolmeVo.Models;
using SolmeVo.Services;
using SolmeVo.ViewsWeb;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace SolmeVo.ViewsModel
{
    public partial class VMHome : ObservableObject
    {
        /// <summary>
        /// Set true at the start of GetWebView and cleared after the post-load delay or when the
        /// load throws.
        /// </summary>
        [ObservableProperty]
        bool refreshBtn;

        /// <summary>
        /// GetWebView always sets WebViews and PrevTempo as opposites, so only one of the two
        /// panels is on at a time.
        /// </summary>
        [ObservableProperty]
        bool webViews;

        [ObservableProperty]
        bool prevTempo;

        [ObservableProperty]
        private string usuario;

        /// <summary>
        /// This and the weather strings below are written only by GetTempo, from the first forecast
        /// result, so they stay null until a forecast arrives.
        /// </summary>
        [ObservableProperty]
        private string pressao;

        [ObservableProperty]
        private string tendenciaPressao;

        [ObservableProperty]
        private string visibilidade;

        [ObservableProperty]
        private string obstrucaoVisibilidade;

        [ObservableProperty]
        private string indiceUv;

        [ObservableProperty]
        private string descricaoIndiceUv;

        [ObservableProperty]
        private string sensacaoTermica;

        [ObservableProperty]
        private string vento;

        [ObservableProperty]
        private string ventoFria;

        [ObservableProperty]
        private string rajadaVento;

        [ObservableProperty]
        private string pontoOrvalho;

        [ObservableProperty]
        private string temp;

        /// <summary>
        /// Holds either "town - state" when permission is granted, or a notice starting with "DADOS
        /// DE" that names the default location's town.
        /// </summary>
        [ObservableProperty]
        private string cidade;


        [ObservableProperty]
        private string dtDia;


        [ObservableProperty]
        private string tempo;


        [ObservableProperty]
        private string umidade;


        /// <summary>
        /// Each successful load clears this collection and refills it on the UI thread, so items
        /// from an earlier load do not pile up.
        /// </summary>
        public ObservableCollection<BlogCategoria> retWebViews { get; set; }

        /// <summary>
        /// A new source is created before each refresh delay, and its token decides whether the
        /// delay's continuation clears RefreshBtn.
        /// </summary>
        CancellationTokenSource backgroundTaskCancellation;

        readonly SHome SHome = new SHome();

        public VMHome()
        {
            // An unset preference yields a single empty element, giving "OLÁ, " with no name; a
            // stored value of "ab cd" gives "OLÁ, AB".
            string[] NomeArr = Preferences.Default.Get("Nome", "").Split(' ');
            // Uppercase D and E are not date specifiers, so "DE" is copied as text; the day and
            // month names come from the current culture and are then uppercased.
            DtDia = DateTime.Now.ToString("dddd, dd DE MMMM DE yyyy").ToUpper();
            Usuario = "OLÁ, " + NomeArr[0].ToUpper();
            retWebViews = new ObservableCollection<BlogCategoria>();
        }


        #region WebView

        /// <summary>
        /// Returns the fetched categories without Id 1, with each blog's image URL and button flag
        /// normalised, or null after alerting when the service returns null.
        /// </summary>
        private async Task<List<BlogCategoria>> GetWebViewList()
        {
            List<BlogCategoria> retWebView = await SHome.GetWebView();
            if (retWebView != null)
            {
                retWebView = retWebView.Where(e => e.Id != 1).ToList();
                foreach (var item in retWebView)
                {
                    foreach (var blog in item.Blogs)
                    {
                        // Null or empty image URLs are stored as string.Empty, so bindings never
                        // receive null.
                        if (String.IsNullOrEmpty(blog.UrlImagem))
                        {
                            blog.UrlImagem = string.Empty;
                        }

                        // BtnWebView simply mirrors whether the blog has button text.
                        if (!String.IsNullOrEmpty(blog.TextoBtn))
                        {
                            blog.BtnWebView = true;
                        }
                        else
                        {
                            blog.BtnWebView = false;
                        }
                    }
                }
                return retWebView;
            }
            else
            {
                // A null result from the service means the fetch failed; the user is alerted on the
                // main thread and the caller falls through to the weather branch.
                await MainThread.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert("Atenção", "Erro! Entre em contato com o suporte.", "OK"));
                return null;
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it or observe when the refresh finishes.
        /// </summary>
        public async void GetWebView()
        {
            try
            {
                // The body runs on a thread-pool thread and is awaited, so the catch below sees its
                // exceptions.
                await Task.Run(async () =>
                {
                    RefreshBtn = true;
                    List<BlogCategoria> retWebViewsList = await GetWebViewList();
                    // A null list, an empty list, or categories that all have empty Blogs all take
                    // the weather branch.
                    if(retWebViewsList?.FirstOrDefault(e=> e.Blogs.Count>0) != null)
                    {
                        WebViews = true;
                        PrevTempo = false;
                        // Dispatch queues the collection update on the UI thread without waiting,
                        // so the delay below may start before the items are added.
                        Application.Current.Dispatcher.Dispatch(() =>
                        {
                            retWebViews.Clear();

                            foreach (BlogCategoria item in retWebViewsList)
                            {
                                try
                                {
                                    retWebViews.Add(item);
                                }
                                catch (Exception ex)
                                {
                                    // A failure while adding one item shows an alert, and the loop
                                    // goes on with the remaining items.
                                    Application.Current.MainPage.DisplayAlert("Atenção", "Erro:" + ex.Message, "OK");
                                }
                            }
                        });

                        backgroundTaskCancellation = new CancellationTokenSource();
                        await Task.Delay(TimeSpan.FromSeconds(1), backgroundTaskCancellation.Token).ContinueWith(task =>
                        {
                            if (!task.IsCanceled)
                            {
                                RefreshBtn = false;
                            }
                        });
                    }
                    else
                    {
                        WebViews = false;
                        PrevTempo = true;
                        // GetTempo is not awaited, so the five-second delay runs alongside the
                        // forecast fetch, and RefreshBtn clears after five seconds whether or not
                        // the weather has arrived.
                        GetTempo();

                        backgroundTaskCancellation = new CancellationTokenSource();
                        await Task.Delay(TimeSpan.FromSeconds(5), backgroundTaskCancellation.Token).ContinueWith(task =>
                        {
                            if (!task.IsCanceled)
                            {
                                RefreshBtn = false;
                            }
                        });
                    }                
                });
            }
            catch (Exception ex)
            {
                // Clears the refresh flag so the button does not stay in its loading state after a
                // failure.
                RefreshBtn = false;
                await Application.Current.MainPage.DisplayAlert("Atenção", "Erro:" + ex.Message, "OK");
            }
        }


        /// <summary>
        /// Each read builds a new Command whose parameter is the tapped Blog.
        /// </summary>
        public ICommand ItemTapped
        {
            get
            {
                return new Command<Blog>(async (blog) =>

                {
                    await Application.Current.MainPage.Navigation.PushAsync(new VWApp(blog));
                });
            }
        }


        /// <summary>
        /// The toolkit generates a MensagensCommand property from this method for binding.
        /// </summary>
        [RelayCommand]
        void Mensagens()
        {
            Application.Current.MainPage.DisplayAlert("Mensagens", "Voce nao possui mensagens no momento!", "OK");
        }
        #endregion


        #region GetTempo    

        /// <summary>
        /// async void: callers cannot await it, so the catch block below catches its own
        /// failures too.
        /// </summary>
        private async void GetTempo()
        {
            WeatherModelNew previsao;
            try
            {
                Location location = new();

                // Only checks the current permission and never asks for it, so a user who has not
                // yet granted access gets the default coordinates.
                PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                string lat;
                string lon;
                if (status == PermissionStatus.Granted)
                {
                    // High accuracy with a five-second timeout; a timeout or failure throws into
                    // the catch below.
                    GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(5));
                    var cts = new CancellationTokenSource();
                    location = await Geolocation.GetLocationAsync(request, cts.Token);
                    // ToString follows the current culture, so in a decimal-comma culture -22,5
                    // becomes -22.5 before it is sent as a coordinate.
                    lat = location.Latitude.ToString().Replace(",", ".");
                    lon = location.Longitude.ToString().Replace(",", ".");
                }
                else { lat = "-23.000000000000000"; lon = "-47.000000000000000"; }
                // The forecast and the place lookup use the same coordinate strings, so the
                // temperature and town always describe the same point.
                previsao = await SHome.GetPrevisao(lat,lon);

                PrevisaoTempo cidade = await SHome.GetCidade(lat,lon);

                if (status == PermissionStatus.Granted)
                {
                    Cidade = cidade.Address.Town + " - " + cidade.Address.State;
                }
                else
                {
                    Cidade = "DADOS DE " + cidade.Address.Town + " \nPARA SABER DA CIDADE ATUAL, PERMITA ACESSO A SUA LOCALIZAÇÃO!";
                }
                // Every value comes from results[0]; an empty result list or a missing sub-object
                // throws, and the catch retries with the default coordinates.
                Temp = previsao.results[0].temperature.value.ToString();
                Umidade = previsao.results[0].relativeHumidity.ToString();
                Tempo = previsao.results[0].phrase;
                SensacaoTermica = previsao.results[0].apparentTemperature.value.ToString();
                VentoFria = previsao.results[0].windChillTemperature.value.ToString();
                PontoOrvalho = previsao.results[0].dewPoint.value.ToString();
                Vento = previsao.results[0].wind.speed.value.ToString();
                RajadaVento = previsao.results[0].windGust.speed.value.ToString();
                IndiceUv = previsao.results[0].uvIndex.ToString();
                DescricaoIndiceUv = previsao.results[0].uvIndexPhrase.ToString();
                Visibilidade = previsao.results[0].visibility.value.ToString();
                // An empty obstruction text is shown as "Sem obstrução" instead of a blank.
                ObstrucaoVisibilidade = previsao.results[0].obstructionsToVisibility.ToString() == string.Empty ? "Sem obstrução" : previsao.results[0].obstructionsToVisibility.ToString();
                Pressao = previsao.results[0].pressure.value.ToString();
                TendenciaPressao = previsao.results[0].pressureTendency.localizedDescription.ToString();

            }
            catch (Exception e)
            {
                // Reached by any failure above, including a granted permission whose location
                // lookup failed, so the user still gets the default forecast.
                try
                {
                    // Unable to get location
                    previsao = await SHome.GetPrevisao("-23.000000000000000", "-47.000000000000000");

                    // The catch repeats the lookup for the default coordinates.
                    PrevisaoTempo cidade = await SHome.GetCidade("-23.000000000000000", "-47.000000000000000");

                    // This notice asks the user to turn location on, while the permission-denied
                    // text above asks them to allow access.
                    Cidade = "DADOS DE " + cidade.Address.Town + " \nPARA SABER DA CIDADE ATUAL, ATIVE SUA LOCALIZAÇÃO!";
                    Temp = previsao.results[0].temperature.value.ToString();
                    Umidade = previsao.results[0].relativeHumidity.ToString();
                    Tempo = previsao.results[0].phrase;
                    SensacaoTermica = previsao.results[0].apparentTemperature.value.ToString();
                    VentoFria = previsao.results[0].windChillTemperature.value.ToString();
                    PontoOrvalho = previsao.results[0].dewPoint.value.ToString();
                    Vento = previsao.results[0].wind.speed.value.ToString();
                    RajadaVento = previsao.results[0].windGust.speed.value.ToString();
                    IndiceUv = previsao.results[0].uvIndex.ToString();
                    DescricaoIndiceUv = previsao.results[0].uvIndexPhrase.ToString();
                    Visibilidade = previsao.results[0].visibility.value.ToString();
                    ObstrucaoVisibilidade = previsao.results[0].obstructionsToVisibility.ToString()==string.Empty ? "Sem obstrução" : previsao.results[0].obstructionsToVisibility.ToString();
                    Pressao = previsao.results[0].pressure.value.ToString();
                    TendenciaPressao = previsao.results[0].pressureTendency.localizedDescription.ToString();
                }
                catch (Exception)
                {
                    // When the default lookup fails too, the weather stays empty; the exception
                    // does not escape this async void method.
                }
            }
        }
        #endregion GetTempo
    }
}
