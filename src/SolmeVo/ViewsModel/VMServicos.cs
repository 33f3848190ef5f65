/*
 * Loads the service menu for the signed-in person and opens the page a menu entry names. The
 * constructor starts a background load: GetServicos runs GetServicosList on a thread-pool task and
 * then replaces the contents of retMenus on the dispatcher, so bound views see the change on the
 * UI thread. RefreshBtn is set while loading and cleared after a fixed one-second delay, not when
 * the load ends. ServicoCommand finds a page type by name through reflection and pushes a new
 * instance of it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using SolmeVo.Services;
namespace SolmeVo.ViewsModel
{
    public partial class VMServicos : ObservableObject
    {
        [ObservableProperty]
        string msgErro;
        [ObservableProperty]
        bool refreshBtn;

        /// <summary>
        /// A new source is created on each GetServicos call. The delay continuation clears
        /// RefreshBtn only when the delay was not cancelled through this token.
        /// </summary>
        CancellationTokenSource backgroundTaskCancellation;

        public ObservableCollection<Models.MenuApp> retMenus { get; set; } = new ObservableCollection<Models.MenuApp>();

        /// <summary>
        /// The field has the same name as its type, so SServico.GetServicos below calls this
        /// instance.
        /// </summary>
        SServico SServico = new SServico();

        public VMServicos()
        {
            GetServicos();
        }

        /// <summary>
        /// Returns the services for the saved PessoaId, or null after showing an alert on the main
        /// thread. A PessoaId of 0 is sent when none is saved.
        /// </summary>
        public async Task<List<Models.MenuApp>> GetServicosList()
        {
            try
            {
                var PessoaId = Preferences.Default.Get("PessoaId", 0).ToString();
                var HttpResult = await SServico.GetServicos(PessoaId);

                if (HttpResult is not null)
                {
                    return HttpResult;
                }
                else
                {
                    await MainThread.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert("Atenção", "Erro! Entre em contato com o suporte.", "OK"));
                    return null;
                }

            }
            catch (Exception ex)
            {
                await MainThread.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert("Atenção", "Erro:" + ex.Message, "OK"));
                return null;
            }
        }
        public void GetServicos()
        {
            try
            {
                RefreshBtn = true;

                // Fire-and-forget: GetServicos returns before the list arrives. A null result
                // leaves retMenus untouched, so a failed refresh keeps the previous entries.
                Task.Run(async () =>
                {
                    var retmenuList = await GetServicosList();
                    if (retmenuList != null)
                    {
                        // Changes to the bound collection are dispatched to the UI thread.
                        // Clearing it first keeps a repeated refresh from duplicating entries.
                        Application.Current.Dispatcher.Dispatch(() =>
                    {
                        retMenus.Clear();

                        foreach (var itemretmenu in retmenuList)
                        {
                            retMenus.Add(itemretmenu);
                        }
                    });
                    }
                });

                backgroundTaskCancellation = new CancellationTokenSource();
                _ = Task.Delay(TimeSpan.FromSeconds(1), backgroundTaskCancellation.Token)
                    .ContinueWith(delegate (Task task)
                    {
                        if (!task.IsCanceled)
                        {
                            RefreshBtn = false;
                        }
                    });
            }
            catch (Exception ex)
            {
                Application.Current.MainPage.DisplayAlert("Atenção", "Erro:" + ex.Message, "OK");
            }
        }

        /// <summary>
        /// Because the property is expression-bodied, every read creates a new Command.
        /// </summary>
        public ICommand ServicoCommand =>
new Command<Models.MenuApp>(async (Models.MenuApp menu) =>
{
    try
    {
        string[] namespacePath = new string[]
        {
    "MauiOrdens.View",
    "SolmeVo.Views",
    "SolmeVo.View",
    "SolmeVo.PagesTeste"
        };

        Type type = null;

        // Namespaces are tried in order and the first match wins, so a NomePagina of X is looked
        // up as MauiOrdens.View.X first. Type.GetType with a name that is not assembly-qualified
        // searches only the calling assembly and the core library.
        foreach (var nm in namespacePath)
        {
            type = Type.GetType(nm + "." + menu.NomePagina);
            if (type != null)
                break;
        }

        if (type != null)
        {
            // The type must derive from Page and have a public parameterless constructor.
            // Otherwise the exception is caught and shown as an alert.
            Page page = (Page)Activator.CreateInstance(type);
            await Application.Current.MainPage.Navigation.PushAsync(page);
        }
        else
        {
            await Application.Current.MainPage.DisplayAlert("Atenção", "Não foi possível localizar a página", "OK");
        }
    }
    catch (Exception ex)
    {
        await Application.Current.MainPage.DisplayAlert("Atenção", "Erro: " + ex.Message, "OK");
    }
});
    }
}
