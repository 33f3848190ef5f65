/*
 * Holds the Classificacao passed in by VMLiberacao so the detail page can bind to it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SolmeVo.Models;

namespace SolmeVo.ViewsModel;

public partial class VMLiberacaoDet : ObservableObject
{
    public VMLiberacaoDet(Classificacao det)
    {
        Classificacao = det;
    }

    public Classificacao Classificacao { get; set; }
}
