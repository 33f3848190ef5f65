/*
 * Presents a fixed list of three sample Classificacao entries and opens a detail page for a chosen
 * one. Filtrar is a toggle flag: FilterCommand flips it, and RefreshCommand clears it;
 * RefreshCommand also runs whenever FilialSelecionada changes. ClassificacaoDet wraps the tapped
 * item in a VMLiberacaoDet and pushes VLiberacaoDet onto the navigation stack.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SolmeVo.Models;
using SolmeVo.Views;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace SolmeVo.ViewsModel;

public partial class VMLiberacao : ObservableObject
{
    [ObservableProperty]
    bool filtrar;

    public VMLiberacao()
	{
		AddItens();
	}

    [RelayCommand]
    public void Filter()
    {
        if (Filtrar)
            Filtrar = false;
        else Filtrar = true;
    }

    [RelayCommand]
    public void Refresh()
    {
        Filtrar = false;
    }

    private string _filialSelecionada;
    public string FilialSelecionada
    {
        get => _filialSelecionada;
        set
        {
            // Skipping equal values avoids a redundant notification and keeps Refresh from
            // clearing Filtrar when the same value is set again.
            if (_filialSelecionada != value)
            {
                _filialSelecionada = value;
                OnPropertyChanged(nameof(FilialSelecionada));
                Refresh();
            }
        }
    }


    public ObservableCollection<Classificacao> retLiberacoes { get; set; } = new ObservableCollection<Classificacao>();

    void AddItens()
	{
        // Each DataCriacao is taken at construction time, so all three entries share nearly the
        // same timestamp.
        retLiberacoes.Add(new Classificacao { Id = 1, LocalEmbarque = "Local de Embarque", Produto = "Soja em Grãos", Placa = "AAA0101", Filial="Filial Norte", Umidade= 10.5m, Impureza = 2.3m, Quebrado=1.0m, DataCriacao=DateTime.Now });

        retLiberacoes.Add(new Classificacao { Id = 2, LocalEmbarque = "Local de Embarque", Produto = "Soja em Grãos", Placa = "BBB0101", Filial="Filial Sul", Umidade = 8.2m, Impureza = 1.8m, Quebrado=0.5m, DataCriacao = DateTime.Now });

        retLiberacoes.Add(new Classificacao { Id = 3, LocalEmbarque = "Local de Embarque", Produto = "Soja em Grãos", Placa = "CCC0101", Filial="Filial Leste", Umidade = 9.7m, Impureza = 2.1m, Quebrado=0.8m, DataCriacao = DateTime.Now});
    }
    public ICommand ClassificacaoDet
    {
        // The command parameter is the selected Classificacao; any exception from building or
        // pushing the page is shown as an alert instead of propagating.
        get => new Command<Classificacao>(async (det) =>
        {
            try
            {
                VMLiberacaoDet vMLiberacaoDet = new VMLiberacaoDet(det);
                await App.Current.MainPage.Navigation.PushAsync(new VLiberacaoDet(vMLiberacaoDet));
            }
            catch (Exception ex)
            {
                await App.Current.MainPage.DisplayAlert("Erro : ", ex.Message, "OK");
            }
        });
    }
}
