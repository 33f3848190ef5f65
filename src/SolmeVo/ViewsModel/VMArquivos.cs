/*
 * Lists the files of one carga and lets the user open or e-mail each one. The constructor stores
 * the carga and starts GetArquivos, which runs GetArquivosList on a background task and copies the
 * result into retArquivos on the UI dispatcher. EnviarDoc and MsgErro form a busy overlay that
 * each operation sets before calling SArquivo and clears afterwards. Opening a file writes the
 * downloaded bytes to the cache directory and hands the file to the platform launcher. Sending
 * asks for an address, checks it, asks for confirmation, and sends a message naming the file
 * through SArquivo.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MauiOrdens.Models;
using SolmeVo.Models;
using SolmeVo.Services;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;

namespace SolmeVo.ViewsModel;

public partial class VMArquivos : ObservableObject
{
	SArquivo SArquivo = new SArquivo();

    /// <summary>
    /// Bound list, refilled in place on the UI thread.
    /// </summary>
    public ObservableCollection<Arquivos> retArquivos { get; set; } = new ObservableCollection<Arquivos>();

    /// <summary>
    /// Set before the first load; its Id selects which files are fetched.
    /// </summary>
    [ObservableProperty] RetCarga _cargaDetail;
    [ObservableProperty] string _msgErro;
    [ObservableProperty] bool _enviarDoc;

    public VMArquivos(RetCarga retCarga)
	{
        // CargaDetail must be set before GetArquivos runs, because the load reads its Id.
        CargaDetail = retCarga;
		// Not awaited: the constructor returns at once and the list fills later.
		GetArquivos();
	}

    /// <summary>
    /// Returns the service list, or null when the service returns null or throws; on every path
    /// EnviarDoc ends false.
    /// </summary>
    public async Task<List<Arquivos>> GetArquivosList()
    {
        try
        {
            MsgErro = "Carregando arquivos, aguarde...";
            EnviarDoc = true;

            List<Arquivos> retSArquivos = await SArquivo.GetArquivosList(CargaDetail.Id);
            if (retSArquivos != null)
            {
                EnviarDoc = false;
                return retSArquivos;
            }
            else
            {
                EnviarDoc = false;
                return null;
            }
        }
        catch (Exception)
        {
            // On an exception the busy overlay is cleared too, and the list stays as it was.
            EnviarDoc = false;
            return null;
        }
    }

    public void GetArquivos()
    {
        try
        {
            // The task is not awaited, so this catch sees only errors raised while starting it,
            // not errors raised inside it.
            Task.Run(async () =>
            {
                List<Arquivos> retArquivosList = await GetArquivosList();
                // A null result leaves the current list as it is.
                if (retArquivosList != null)
                {
                    Application.Current.Dispatcher.Dispatch(() =>
                    {
                        retArquivos.Clear();
                        foreach (var arquivos in retArquivosList)
                        {
                            retArquivos.Add(arquivos);
                        }
                    });
                }
            });
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
        }
    }

    /// <summary>
    /// Each read builds a new Command, which downloads the file by Id and opens it from the cache.
    /// </summary>
    public ICommand SelectedItemCommand
    {
        get
        {
            return new Command<Arquivos>(async arquivo =>
            {
                var popoverTitle = "Abrir arquivo";
                string nameFile = arquivo.NomeArquivo ?? "";

                // The cache path uses the stored file name, so a later file with the same name
                // overwrites the earlier copy.
                var file = Path.Combine(FileSystem.Current.CacheDirectory, nameFile);

                try
                {
                    MsgErro = "Abrindo arquivo, aguarde...";
                    EnviarDoc = true;

                    byte[] arquivoBytes = await SArquivo.AbrirArquivo(arquivo.Id);
                    // With no bytes, nothing is written or opened and the overlay is simply
                    // cleared.
                    if (arquivoBytes != null)
                    {
                        File.WriteAllBytes(file, arquivoBytes);
                        await Launcher.Default.OpenAsync(new OpenFileRequest(popoverTitle, new ReadOnlyFile(file)));
                    }
                    EnviarDoc = false;

                }
                catch (Exception ex)
                {
                    EnviarDoc = false;
                    Debug.WriteLine(ex.Message);
                }
            });            
        }
    }
    /// <summary>
    /// Asks for an address and, after simple checks and a confirmation, e-mails a message with the
    /// file's Id and name.
    /// </summary>
    public ICommand SelectedPopup
    {
        get
        {
            return new Command<Arquivos>(async arquivo =>
            {
                try
                {
                    string result = await Application.Current.MainPage.DisplayPromptAsync($"Enviar arquivo {arquivo.Id}", "Digite o e-mail:", "Enviar", "Cancelar");
                    // Cancel or an empty answer ends the command with no message.
                    if (!String.IsNullOrEmpty(result))
                    {
                        // Spaces are removed everywhere and the text is lowercased, so an answer
                        // made only of spaces becomes empty and gets the empty-address alert.
                        result = result.ToLower().Replace(" ", string.Empty);
                        if (!String.IsNullOrEmpty(result))
                        {
                            if (result.Contains("@"))
                            {
                                if (result.Contains(".com") || result.Contains(".br"))
                                {
                                    if (result.Count() >= 10)
                                    {
                                        var answer = await Application.Current.MainPage.DisplayAlert("Envio de arquivo", "Enviar arquivo para: " + result, "Sim", "Não");
                                        if (answer)
                                        {
                                            try
                                            {
                                                MsgErro = "Enviando arquivo, aguarde...";
                                                EnviarDoc = true;

                                                // The stored driver name supplies the sender's local
                                                // part (its first word, in lowercase) and the
                                                // message text; an empty name gives ".motorista" as
                                                // the local part.
                                                string nome = Preferences.Default.Get("Nome", "");

                                                var destinatario = new Destinatario()
                                                {
                                                    Nome = "Arquivo app motorista",
                                                    Email = result,
                                                };

                                                // The subject carries the file Id, and the only
                                                // recipient is the typed address.
                                                var emailMesage = new EmailMesage()
                                                {
                                                    Remetente = $"{nome.Split(" ")[0].ToLower()}.motorista@transportadora.example",
                                                    Assunto = $"{arquivo.Id}",
                                                    Mensagem = $"O arquivo: {arquivo.NomeArquivo}, foi enviado pelo motorista { nome } via app!",
                                                    Destinatarios = new List<Destinatario>() { destinatario }
                                                };

                                                // Success or failure, EnviarDoc is cleared once the
                                                // alert is closed.
                                                if (await SArquivo.EnviarArquivo(emailMesage))
                                                {
                                                    await Application.Current.MainPage.DisplayAlert("Sucesso", "Seu arquivo foi enviado com sucesso para: " + result, "OK");
                                                    EnviarDoc = false;

                                                }
                                                else
                                                {
                                                    await Application.Current.MainPage.DisplayAlert("Atenção", "Ocorreu um erro ao enviar arquivo!", "OK");
                                                    EnviarDoc = false;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Console.WriteLine(ex.Message);
                                                EnviarDoc = false;
                                                await Application.Current.MainPage.DisplayAlert("Erro", $"Erro: {ex.Message}", "OK");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Atenção", "Digite um e-mail válido!", "OK");
                                    }
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Atenção", "Digite um e-mail válido!", "OK");
                                }
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Atenção", "Digite um e-mail válido!", "OK");
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Atenção", "E-mail não pode ser vazio!", "OK");
                        }
                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("Erro", $"Erro: {ex.Message}", "OK");

                }
            });
        }
    }
}
