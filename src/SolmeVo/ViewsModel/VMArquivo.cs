/*
 * Holds one Arquivos record as an observable property so a view can bind to it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SolmeVo.Models;
using SolmeVo.Services;

namespace SolmeVo.ViewsModel;

public partial class VMArquivo : ObservableObject
{
	public VMArquivo(Arquivos arquivo)
	{
        RetArquivo = arquivo;
    }

    [ObservableProperty] Arquivos _retArquivo;
}
