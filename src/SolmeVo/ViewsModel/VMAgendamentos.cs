/*
 * Backs the agendamentos screen. Refresh runs GetAgendamentos, which builds the user from stored
 * preferences, fetches that user's cargas through SAgendamento, and sets display flags on each
 * carga and on each embarque of its items. The result then replaces the contents of retCargas on
 * the UI dispatcher. The flags drive the colour markers, QR code panels, enabled date and load
 * fields, and map buttons. The other commands take a bound carga or embarque and open a modal
 * page, the files page, or the device map app. EmbarquesSemPeso is one shared value, rewritten for
 * each item while that item's embarques are processed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MauiOrdens.Models;
using SolmeVo.Models;
using SolmeVo.Services;
using SolmeVo.Views;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Input;

namespace SolmeVo.ViewsModel;

public partial class VMAgendamentos : ObservableObject
{
    /// <summary>
    /// Service instance reused for every fetch made by this view model.
    /// </summary>
    SAgendamento SAgendamento = new SAgendamento();

    /// <summary>
    /// Bound list that Refresh clears and refills in place, so the same collection object stays
    /// bound.
    /// </summary>
    public ObservableCollection<RetCarga> retCargas { get; set; } = new ObservableCollection<RetCarga>();

    /// <summary>
    /// Loading message text; Refresh sets it and nothing in this class clears it.
    /// </summary>
    [ObservableProperty] string _msgErro;
    /// <summary>
    /// True when a refresh returned an empty list and false when it returned items; left unchanged
    /// when the fetch failed.
    /// </summary>
    [ObservableProperty] bool _msg;
    /// <summary>
    /// True while Refresh is running; cleared after the background fetch finishes.
    /// </summary>
    [ObservableProperty] bool _refreshBtn;
    /// <summary>
    /// Count of unweighed embarques in the item being processed; after a fetch it holds the value
    /// of the last item of the last carga.
    /// </summary>
    [ObservableProperty] double _embarquesSemPeso;

    /// <summary>
    /// Returns the fetched cargas with flags set in place on the same objects, or null when the
    /// service call or any flag step throws, so callers must read null as failure rather than as an
    /// empty list.
    /// </summary>
    public async Task<List<RetCarga>> GetAgendamentos()
    {
        try
        {
            // The user sent to the service is rebuilt from stored preferences on every call, with
            // an empty string, 0 or false for any key that is not stored.
            UsuarioInfo Usuario = new UsuarioInfo
            {
                Token = Preferences.Default.Get("Codigo", ""),
                CnpjCpf = Preferences.Default.Get("Cpf", ""),
                Nome = Preferences.Default.Get("Nome", ""),
                Id = Preferences.Default.Get("PessoaId", 0),
                Validado = Preferences.Default.Get("Acesso", false),
                Cadastrado = Preferences.Default.Get("Cadastrado", false),
                Celular = Preferences.Default.Get("Celular", ""),
                Device = Preferences.Default.Get("Device", "")
            };
            List<RetCarga> retCargaList = await SAgendamento.GetCargaList(Usuario);
            foreach (var retCarga in retCargaList)
            {
                // A type 2 transaction with a positive quantity decides the colour flags; when
                // there is none, the result depends on the status.
                CargaTransacao cargaTransacao = retCarga.CargaTransacoes.FirstOrDefault(e => (e.TransacaoTipoId == 2) && e.Quantidade > 0);

                // Statuses 5, 9 and 6 give the same flags: green with such a transaction and red
                // without it.
                if (retCarga.CargaTipoStatus.Id == 5 || retCarga.CargaTipoStatus.Id == 9)
                {
                    if (cargaTransacao != null)
                    {
                        //Apurado(verde)
                        retCarga.ComDesc = true;
                        retCarga.SemDesc = false;
                    }
                    else
                    {
                        //Finalizado(vermelho)
                        retCarga.ComDesc = false;
                        retCarga.SemDesc = true;
                    }
                }
                else if (retCarga.CargaTipoStatus.Id == 6)
                {
                    if (cargaTransacao != null)
                    {
                        //Apurado(verde)
                        retCarga.ComDesc = true;
                        retCarga.SemDesc = false;
                    }
                    else
                    {
                        //Finalizado(vermelho)
                        retCarga.ComDesc = false;
                        retCarga.SemDesc = true;
                    }
                }
                else
                {
                    // Any other status never shows red: without the transaction both flags are
                    // false, so no marker is shown.
                    if (cargaTransacao != null)
                    {
                        //Apurado(verde)
                        retCarga.ComDesc = true;
                        retCarga.SemDesc = false;
                    }
                    else
                    {
                        retCarga.ComDesc = false;
                        retCarga.SemDesc = false;
                    }
                }

                //MAPA DESCARGA
                if (retCarga.Destino != null)
                {
                    // The unload map is offered only for a named destination; a null, empty or "A
                    // DEFINIR" name hides it.
                    if (retCarga.Destino.Nome == null || retCarga.Destino.Nome == string.Empty || retCarga.Destino.Nome == "A DEFINIR")
                    {
                        retCarga.MapaDescarga = false;
                    }
                    else
                    {
                        retCarga.MapaDescarga = true;
                    }
                }
                else
                {
                    retCarga.MapaDescarga = false;
                }


                // An embarque's loading weight is the type 1 transaction of its place and company.
                CargaTransacao TransacaoEmbarque(CargaEmbarque embarque) =>
                    retCarga.CargaTransacoes.FirstOrDefault(e => (e.TransacaoTipoId == 1 && e.LocalId == embarque.Local?.Id && e.EmpresaId == embarque.Empresa?.Id));

                //INICIO ITEM
                foreach (var item in retCarga.CargaItem)
                {
                    // The item's embarques with no type 1 transaction of their own, counted once
                    // for the item. For example, three embarques with one weighed gives 2, which
                    // disables the date.
                    EmbarquesSemPeso = item.CargaEmbarque.Count(e => TransacaoEmbarque(e) == null);
                    foreach (var embarque in item.CargaEmbarque)
                    {
                        // Each embarque keeps its carga id and product text, so the pages opened
                        // from it need only the embarque.
                        embarque.IdAgendamento = retCarga.Id;
                        embarque.Produto = item.Produto.Descricao;
                        //QRCODE
                        if (embarque.Integra == 0 && embarque.Autorizacao == 0)
                        {
                            // When Integra and Autorizacao are both 0, the QR code panel is hidden
                            // and the alternative panel is shown.
                            embarque.EmbarqueVisible = false;
                            embarque.EmbarqueNao = true;
                        }
                        else
                        {
                            // With Integra 0 and a nonzero Autorizacao, for example 3, AutTrue is
                            // shown; any nonzero Integra shows AutFalse instead.
                            if(embarque.Integra == 0)
                            {
                                embarque.AutFalse = false;
                                embarque.AutTrue = true;
                            }
                            else
                            {
                                embarque.AutTrue = false;
                                embarque.AutFalse = true;
                            }
                            embarque.EmbarqueVisible = true;
                            embarque.EmbarqueNao = false;
                        }
                        //EMBARQUE
                        CargaTransacao cargaTransacaoEmbarque = TransacaoEmbarque(embarque);
                        // With no matching type 1 transaction, QtdCarga is 0, and the embarque is
                        // later marked as unweighed.
                        if (cargaTransacaoEmbarque != null)
                        {
                            embarque.QtdCarga = (double)cargaTransacaoEmbarque.Quantidade;

                        }
                        else
                        {
                            embarque.QtdCarga = 0;
                        }

                        // The date is editable only while at most one embarque of the item lacks a
                        // weight: two embarques with one weighed give 1 and enable it. In both
                        // branches the load field stays editable only while QtdCarga is not above
                        // 0.
                        if (EmbarquesSemPeso <= 1)
                        {
                            embarque.EnableDt = true;
                            if (embarque.QtdCarga > 0)
                            {
                                embarque.EnableCarga = false;
                            }
                            else
                            {
                                embarque.EnableCarga = true;
                            }
                        }
                        else
                        {
                            embarque.EnableDt = false;
                            //ADICONAL PARA CORRIGIR PROBLEMA DO ANDROID
                            if (embarque.QtdCarga > 0)
                            {
                                embarque.EnableCarga = false;
                            }
                            else
                            {
                                embarque.EnableCarga = true;
                            }
                        }

                        //PESO
                        if (embarque.QtdCarga != 0)
                        {
                            // A weighed embarque hides the loading map; an unweighed one shows the
                            // map only when its Local has a non-empty description.
                            embarque.ComPeso = true;
                            embarque.SemPeso = false;
                            embarque.MapaCarga = false;
                        }
                        else
                        {
                            embarque.ComPeso = false;
                            embarque.SemPeso = true;
                            if (embarque.Local != null)
                            {
                                if (embarque.Local.Descricao == null || embarque.Local.Descricao == string.Empty)
                                {
                                    embarque.MapaCarga = false;
                                }
                                else
                                {
                                    embarque.MapaCarga = true;
                                }
                            }
                            else
                            {
                                embarque.MapaCarga = false;
                            }
                        }
                    }
                }
            }
            return retCargaList;
        }
        catch (Exception)
        {
            // Any exception ends the whole fetch, so cargas already flagged before it are
            // discarded as well.
            return null;
        }

    }
    /// <summary>
    /// The toolkit generates RefreshCommand from this method; because the method is async void, the
    /// command returns before the refresh ends.
    /// </summary>
    [RelayCommand]
    public async void Refresh()
    {
        MsgErro = "Carregando registros, aguarde...";
        RefreshBtn = true;

        try
        {
            // The fetch and flag work run off the UI thread; only the collection changes are
            // dispatched back to it.
            await Task.Run(async () =>
            {
                List<RetCarga> retcargalist = await GetAgendamentos();
                // On failure (null), the previous list and Msg stay as they were.
                if (retcargalist != null)
                {
                    // Dispatch queues the update without waiting for it, so RefreshBtn can be
                    // cleared before the list is refilled.
                    Application.Current.Dispatcher.Dispatch(() =>
                    {
                        retCargas.Clear();
                        foreach (var agenda in retcargalist)
                        {
                            retCargas.Add(agenda);
                        }
                        if (retcargalist.Count > 0)
                        {
                            Msg = false;
                            
                        }
                        else
                        {
                            Msg = true;
                        }
                    });
                }


            });
            RefreshBtn = false;

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
        }
    }

    /// <summary>
    /// Each read of these command properties builds a new Command; this one opens VCarga as a modal
    /// page for the given embarque.
    /// </summary>
    public ICommand SelectedItemCommandCarga
    {
        get
        {
            return new Command<CargaEmbarque>(async embarque =>
            {

                VMCarga vMCarga = new VMCarga(embarque);
                await Application.Current.MainPage.Navigation.PushModalAsync(new VCarga(vMCarga));
            });
        }
    }
    /// <summary>
    /// Opens VDescarga modally for the tapped carga.
    /// </summary>
    public ICommand SelectedItemCommandDescarga
    {
        get
        {
            return new Command<RetCarga>(async retCarga =>
            {
                VMDescarga vMDescarga = new VMDescarga(retCarga);
                await Application.Current.MainPage.Navigation.PushModalAsync(new VDescarga(vMDescarga));
            });
        }
    }

    /// <summary>
    /// Opens the files page with a normal push rather than modally; VMArquivos starts loading its
    /// files when it is constructed.
    /// </summary>
    public ICommand SelectedItemCommandArquivos
    {
        get
        {
            return new Command<RetCarga>(async retCarga =>
            {
                VMArquivos vMArquivos = new VMArquivos(retCarga);
                await Application.Current.MainPage.Navigation.PushAsync(new VArquivos(vMArquivos));
            });
        }
    }
    //LOCAL
    public ICommand SelectedLocCarga
    {
        get
        {
            return new Command<CargaEmbarque>(async (embarque) =>
            {
                try
                {
                    // Both coordinate strings must be non-empty; a null Local throws, and the
                    // catch shows the message in an alert.
                    if (!String.IsNullOrEmpty(embarque.Local.Latitude) && !String.IsNullOrEmpty(embarque.Local.Longitude))
                    {
                        // The stored coordinates are strings with a dot, read with the invariant
                        // culture whatever the device culture.
                        decimal latitude = decimal.Parse(embarque.Local.Latitude, CultureInfo.InvariantCulture);
                        decimal longitude = decimal.Parse(embarque.Local.Longitude, CultureInfo.InvariantCulture);

                        Microsoft.Maui.Devices.Sensors.Location location = new Microsoft.Maui.Devices.Sensors.Location((double)latitude, (double)longitude);

                        MapLaunchOptions options = new MapLaunchOptions
                        {
                            Name = embarque.Local.Descricao ?? "",
                        };
                        // Opens the platform map app at the point, labelled with the place
                        // description or with nothing.
                        await Microsoft.Maui.ApplicationModel.Map.Default.OpenAsync(location, options);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Aviso", "Sem coordenadas desse local!", "OK");
                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert($"Erro : ", $"{ex.Message}", "OK");
                }

            });
        }
    }
    public ICommand SelectedLocDescarga
    {
        get
        {
            return new Command<RetCarga>(async (retCarga) =>
            {
                try
                {
                    // A 0 in either coordinate counts as no coordinates; a null Destino throws,
                    // and the catch shows the message in an alert.
                    if (retCarga.Destino.Latitude != 0 && retCarga.Destino.Longitude != 0)
                    {
                        Microsoft.Maui.Devices.Sensors.Location location = new Microsoft.Maui.Devices.Sensors.Location((double)retCarga.Destino.Latitude, (double)retCarga.Destino.Longitude);

                        MapLaunchOptions options = new MapLaunchOptions
                        {
                            Name = retCarga.DescrDestino ?? "",
                        };
                        await Microsoft.Maui.ApplicationModel.Map.Default.OpenAsync(location, options);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Aviso", "Sem coordenadas desse local!", "OK");
                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert($"Erro: ", $"{ex.Message}", "OK");
                }
            });
        }
    }
}
