using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VAgendamentos : ContentPage
{
    /// <summary>
    /// VMServicos opens this page by name, with no arguments, so it creates its own view model.
    /// </summary>
    public VAgendamentos() : this(new VMAgendamentos())
    {
    }

    /// <summary>
    /// One block per product (CargaItem) of a load card, with a row per loading (CargaEmbarque):
    /// its place, authorization, weight or the link to post it, and the map. The rows bind the
    /// flags GetAgendamentos set; their taps reach the view model as CreateTap does for the card.
    /// </summary>
    private object LoadCargaItemTemplate()
    {
        var item = new VerticalStackLayout { Spacing = 5, Margin = new Thickness(0, 5, 0, 0) };

        var produto = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold, TextTransform = TextTransform.Uppercase };
        produto.SetBinding(Label.TextProperty, new Binding("Produto.Descricao"));
        item.Children.Add(produto);

        var embarques = new VerticalStackLayout { Spacing = 5 };
        embarques.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("CargaEmbarque"));
        BindableLayout.SetItemTemplate(embarques, new DataTemplate(() =>
        {
            var linha = new VerticalStackLayout { Padding = new Thickness(5, 0, 0, 0) };

            var local = new Label { FontSize = 15 };
            local.SetBinding(Label.TextProperty, new Binding("Local.Descricao"));
            linha.Children.Add(local);

            var autorizacao = new Label { FontSize = 15 };
            autorizacao.SetBinding(Label.TextProperty, new Binding("Autorizacao", stringFormat: "AUTORIZAÇÃO: {0}"));
            autorizacao.SetBinding(VisualElement.IsVisibleProperty, new Binding("AutTrue"));
            var integra = new Label { FontSize = 15 };
            integra.SetBinding(Label.TextProperty, new Binding("Integra", stringFormat: "ORDEM: {0}"));
            integra.SetBinding(VisualElement.IsVisibleProperty, new Binding("AutFalse"));
            var comEmbarque = new VerticalStackLayout { Children = { autorizacao, integra } };
            comEmbarque.SetBinding(VisualElement.IsVisibleProperty, new Binding("EmbarqueVisible"));
            linha.Children.Add(comEmbarque);

            var semEmbarque = new Label { Text = "SEM AUTORIZAÇÃO", FontSize = 15 };
            semEmbarque.SetBinding(VisualElement.IsVisibleProperty, new Binding("EmbarqueNao"));
            linha.Children.Add(semEmbarque);

            var peso = new Label { FontSize = 15, FontAttributes = FontAttributes.Bold };
            peso.SetBinding(Label.TextProperty, new Binding("QtdCarga", stringFormat: "PESO: {0} KG"));
            peso.SetBinding(VisualElement.IsVisibleProperty, new Binding("ComPeso"));
            linha.Children.Add(peso);

            var apontar = new Label { Text = "APONTAR CARGA", FontSize = 16, FontAttributes = FontAttributes.Bold };
            apontar.SetBinding(VisualElement.IsVisibleProperty, new Binding("SemPeso"));
            apontar.SetBinding(VisualElement.IsEnabledProperty, new Binding("EnableCarga"));
            apontar.GestureRecognizers.Add(CreateTap("SelectedItemCommandCarga"));
            linha.Children.Add(apontar);

            var mapa = new Label { Text = "MAPA CARGA", FontSize = 14, FontAttributes = FontAttributes.Bold };
            mapa.SetBinding(VisualElement.IsVisibleProperty, new Binding("MapaCarga"));
            mapa.GestureRecognizers.Add(CreateTap("SelectedLocCarga"));
            linha.Children.Add(mapa);

            return linha;
        }));
        item.Children.Add(embarques);

        return item;
    }
}
