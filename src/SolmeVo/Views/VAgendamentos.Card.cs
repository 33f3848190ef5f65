/*
 * Builds, in code, the card that the page shows for each scheduling entry in ListaCargas. The
 * constructor binds the page to the VMAgendamentos view model and registers
 * LoadAgendamentoTemplate as the item template, so a fresh card tree is built for each item. Each
 * card binds its labels and visibility flags to the properties of its own item. Taps on the map,
 * files and unloading elements go to commands on the ancestor view model, and each one passes the
 * tapped item as its parameter. Colors are looked up by key, first in the page resources and then
 * in the application resources.
 */
using CommunityToolkit.Maui.Views;
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VAgendamentos : ContentPage
{
    private readonly VMAgendamentos _viewModel;

    public VAgendamentos(VMAgendamentos viewModel)
    {
        // InitializeComponent must run before the template is set, because ListaCargas is a named
        // element that it creates.
        InitializeComponent();
        BindingContext = viewModel;
        // The DataTemplate is built from a delegate, so LoadAgendamentoTemplate is called once per
        // item and no views are shared between cards.
        BindableLayout.SetItemTemplate(ListaCargas, new DataTemplate(LoadAgendamentoTemplate));
        NavigationPage.SetHasNavigationBar(this, false);
        _viewModel = viewModel;
    }

    /// <summary>
    /// Looks up page-level resources first, so a page entry overrides an application entry with the
    /// same key. If neither has the key, the application indexer fails instead of returning null.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        return Application.Current.Resources[key];
    }

    /// <summary>
    /// The command binding climbs the visual tree to the first element whose BindingContext is a
    /// VMAgendamentos, which is the page, so it only resolves once the card is attached there.
    /// CommandParameter binds to ".", which is the card's own item.
    /// </summary>
    private static TapGestureRecognizer CreateTap(string commandPath)
    {
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty,
            new Binding(commandPath, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(VMAgendamentos))));
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        return tap;
    }

    private object LoadAgendamentoTemplate()
    {
        // Both colors are resolved again each time a card is built. The casts fail if a resource
        // under these keys is not a Color.
        var tertiary = (Color)FindResource("Tertiary");
        var white = (Color)FindResource("White");

        var card = new Frame
        {
            Margin = new Thickness(5, 0, 5, 0),
            Padding = new Thickness(10),
            BorderColor = tertiary
        };
        var content = new VerticalStackLayout();

        // Header: id and vehicle plate
        var header = new Grid { Margin = new Thickness(0, 0, 0, 5) };
        // Star widths are proportional: 70 and 30 split the header so the id gets 70% of the width
        // and the plate gets 30%.
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

        var idLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            FontSize = 18,
            FontAttributes = FontAttributes.Bold,
            VerticalOptions = LayoutOptions.Center
        };
        // The format string wraps the raw value, so an Id of 42 is shown as "ID: 42".
        idLabel.SetBinding(Label.TextProperty, new Binding("Id", stringFormat: "ID: {0}"));
        Grid.SetRow(idLabel, 0);
        Grid.SetColumn(idLabel, 0);
        header.Children.Add(idLabel);

        // Drawn as a small plate: a "BRASIL" banner, a 0.5-unit white rule, then the plate text.
        var plateFrame = new Frame
        {
            Padding = new Thickness(2),
            BorderColor = Colors.Transparent,
            CornerRadius = 5,
            BackgroundColor = (Color)FindResource("Blue100Accent"),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End
        };
        Grid.SetRow(plateFrame, 0);
        Grid.SetColumn(plateFrame, 1);

        var plateStack = new VerticalStackLayout();
        plateStack.Children.Add(new Label
        {
            Text = "BRASIL",
            Margin = new Thickness(0),
            FontSize = 8,
            FontAttributes = FontAttributes.Bold,
            TextColor = Colors.White,
            HorizontalOptions = LayoutOptions.Center
        });
        plateStack.Children.Add(new BoxView { Color = white, HeightRequest = 0.5 });

        var plateLabel = new Label
        {
            TextColor = Colors.White,
            FontSize = 15,
            HorizontalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold,
            Margin = new Thickness(10, 0, 10, 0)
        };
        // Only the first element of CargaTran is read. The vehicles of any later entries are not
        // shown on the card.
        plateLabel.SetBinding(Label.TextProperty, new Binding("CargaTran[0].Veiculo.Placa"));
        plateStack.Children.Add(plateLabel);

        plateFrame.Content = plateStack;
        header.Children.Add(plateFrame);
        content.Children.Add(header);

        // Carrier
        var carrierStack = new VerticalStackLayout { IsClippedToBounds = true };
        var carrierLabel = new Label
        {
            LineBreakMode = LineBreakMode.TailTruncation,
            HorizontalOptions = LayoutOptions.Start,
            FontSize = 18,
            FontAttributes = FontAttributes.Bold,
            VerticalOptions = LayoutOptions.Center
        };
        carrierLabel.SetBinding(Label.TextProperty, new Binding("CargaTran[0].Transportadora.Nome"));
        carrierStack.Children.Add(carrierLabel);
        content.Children.Add(carrierStack);

        // Destination and unloading map
        var destinationGrid = new Grid { Margin = new Thickness(0, 5, 0, 5) };
        // The 90/10 split leaves a narrow column for the map button, and the destination name
        // truncates before it.
        destinationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Star) });
        destinationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });

        var destinationLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            FontAttributes = FontAttributes.Bold,
            FontSize = 18,
            LineBreakMode = LineBreakMode.TailTruncation
        };
        destinationLabel.SetBinding(Label.TextProperty, new Binding("Destino.Nome"));
        Grid.SetRow(destinationLabel, 0);
        Grid.SetColumn(destinationLabel, 0);
        destinationGrid.Children.Add(destinationLabel);

        var mapFrame = new Frame
        {
            BackgroundColor = Colors.Transparent,
            BorderColor = Colors.Transparent,
            Padding = new Thickness(0),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End
        };
        Grid.SetRow(mapFrame, 0);
        Grid.SetColumn(mapFrame, 1);
        // The map button exists on every card but shows only while the item's MapaDescarga is
        // true.
        mapFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("MapaDescarga"));
        // A tap runs SelectedLocDescarga on the view model with this card's item.
        mapFrame.GestureRecognizers.Add(CreateTap("SelectedLocDescarga"));

        var mapStack = new VerticalStackLayout();
        mapStack.Children.Add(new Label
        {
            Text = "MAPA",
            HorizontalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold,
            FontSize = 10
        });
        var mapIcon = new FontImageSource { FontFamily = "Fa-Solid", Size = 25, Glyph = "\uF5A0" };
        // In the light theme the icon uses Tertiary, and in the dark theme it uses White.
        mapIcon.SetAppThemeColor(FontImageSource.ColorProperty, tertiary, white);
        mapStack.Children.Add(new Image { Source = mapIcon });

        mapFrame.Content = mapStack;
        destinationGrid.Children.Add(mapFrame);
        content.Children.Add(destinationGrid);

        // Status and creation date
        var statusGrid = new Grid();
        statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
        statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

        var statusLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            TextTransform = TextTransform.Uppercase,
            FontAttributes = FontAttributes.Bold,
            FontSize = 18,
            LineBreakMode = LineBreakMode.TailTruncation,
            TextColor = tertiary
        };
        // The status description is uppercased for display only. The bound value is unchanged.
        statusLabel.SetBinding(Label.TextProperty, new Binding("CargaTipoStatus.Descricao"));
        Grid.SetRow(statusLabel, 0);
        Grid.SetColumn(statusLabel, 0);
        statusGrid.Children.Add(statusLabel);

        var dateLabel = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            FontSize = 18,
            FontAttributes = FontAttributes.Bold
        };
        // "dd" gives a two-digit day and "MMM" gives the current culture's abbreviated month. The
        // "/" is the culture's date separator, so the result varies by locale.
        dateLabel.SetBinding(Label.TextProperty, new Binding("DataCriacao", stringFormat: "{0:dd/MMM}"));
        Grid.SetRow(dateLabel, 0);
        Grid.SetColumn(dateLabel, 1);
        statusGrid.Children.Add(dateLabel);
        content.Children.Add(statusGrid);

        // Load items
        var itemList = new VerticalStackLayout
        {
            StyleId = "ItemList",
            Margin = new Thickness(0, 5, 0, 5)
        };
        // A nested bindable layout renders every entry of the item's CargaItem collection, and
        // LoadCargaItemTemplate builds each one.
        itemList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("CargaItem"));
        BindableLayout.SetItemTemplate(itemList, new DataTemplate(LoadCargaItemTemplate));
        content.Children.Add(itemList);

        content.Children.Add(new BoxView
        {
            Color = tertiary,
            Margin = new Thickness(0, 10, 0, 10),
            HorizontalOptions = LayoutOptions.Fill,
            HeightRequest = 1
        });

        // Files and unloading
        var footer = new Grid();
        // The footer puts the files icon in the narrow 20% column and the unloading status in the
        // 80% column.
        footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
        footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });

        var filesFrame = new Frame
        {
            BackgroundColor = Colors.Transparent,
            BorderColor = Colors.Transparent,
            Padding = new Thickness(0),
            HorizontalOptions = LayoutOptions.Start
        };
        // Visibility follows MapaCarga, and a tap runs SelectedItemCommandArquivos with the card's
        // item.
        filesFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("MapaCarga"));
        Grid.SetColumn(filesFrame, 0);
        Grid.SetRow(filesFrame, 0);
        filesFrame.GestureRecognizers.Add(CreateTap("SelectedItemCommandArquivos"));
        var filesIcon = new FontImageSource { FontFamily = "Fa-Solid", Size = 40, Glyph = "\uF07B" };
        // The same color is passed for both themes, so this icon does not change with the app
        // theme.
        filesIcon.SetAppThemeColor(FontImageSource.ColorProperty, tertiary, tertiary);
        filesFrame.Content = new Image { Source = filesIcon };
        footer.Children.Add(filesFrame);

        var unloadStack = new VerticalStackLayout
        {
            StyleId = "framedescarga",
            Padding = new Thickness(10),
            IsVisible = true,
            HorizontalOptions = LayoutOptions.End
        };
        // unloadStack and doneUnload share column 1, row 0, so they overlap. Which one is visible
        // depends on the SemDesc and ComDesc bindings.
        Grid.SetColumn(unloadStack, 1);
        Grid.SetRow(unloadStack, 0);

        var pendingUnload = new HorizontalStackLayout();
        // Only the inner row is bound to SemDesc. The outer stack is always visible, and it hides
        // its content when the flag is false.
        pendingUnload.SetBinding(VisualElement.IsVisibleProperty, new Binding("SemDesc"));

        var pendingLabel = new Label
        {
            Text = "APONTAR DESCARGA",
            FontAttributes = FontAttributes.Bold,
            FontSize = 16,
            VerticalOptions = LayoutOptions.Center
        };
        // The label and the icon each get their own recognizer from CreateTap, so tapping either
        // one runs SelectedItemCommandDescarga.
        pendingLabel.GestureRecognizers.Add(CreateTap("SelectedItemCommandDescarga"));
        pendingUnload.Children.Add(pendingLabel);

        var pendingIcon = new FontImageSource { FontFamily = "Fa-Solid", Size = 18, Glyph = "\uF138" };
        pendingIcon.SetAppThemeColor(FontImageSource.ColorProperty, tertiary, tertiary);
        var pendingImage = new Image
        {
            Margin = new Thickness(5, 0, 0, 0),
            VerticalOptions = LayoutOptions.Center,
            Source = pendingIcon
        };
        pendingImage.GestureRecognizers.Add(CreateTap("SelectedItemCommandDescarga"));
        pendingUnload.Children.Add(pendingImage);

        unloadStack.Children.Add(pendingUnload);
        footer.Children.Add(unloadStack);

        var doneUnload = new HorizontalStackLayout
        {
            Padding = new Thickness(10),
            HorizontalOptions = LayoutOptions.End
        };
        Grid.SetColumn(doneUnload, 1);
        Grid.SetRow(doneUnload, 0);
        // The completed-unloading row follows ComDesc and has no tap handler, so it only reports
        // state.
        doneUnload.SetBinding(VisualElement.IsVisibleProperty, new Binding("ComDesc"));
        doneUnload.Children.Add(new Label
        {
            Text = "DESCARGA CONCLUIDA",
            FontAttributes = FontAttributes.Bold,
            FontSize = 16,
            VerticalOptions = LayoutOptions.Center
        });
        // The check icon has a fixed green color and does not follow the app theme.
        doneUnload.Children.Add(new Image
        {
            Margin = new Thickness(5, 0, 0, 0),
            VerticalOptions = LayoutOptions.Center,
            Source = new FontImageSource
            {
                FontFamily = "Fa-Solid",
                Size = 18,
                Glyph = "\uF058",
                Color = Colors.Green
            }
        });
        footer.Children.Add(doneUnload);

        content.Children.Add(footer);
        card.Content = content;
        // The Frame is the template root, and BindableLayout sets its BindingContext to the item,
        // which every relative binding above relies on.
        return card;
    }
}
