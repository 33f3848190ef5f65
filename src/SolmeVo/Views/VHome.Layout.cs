/*
 * Builds the home page's view tree in code: a header with a tappable bell, then a clipped body
 * frame that stacks the user info, a weather panel, a news list and a loading overlay. Text and
 * visibility come from bindings to the page's binding context. Colors are read from application
 * resources, so those keys must exist before the page is built.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using SolmeVo.DomainModel;
using SolmeVo.ViewsModel;

namespace SolmeVo.Views;

public partial class VHome : ContentPage
{
    private void InitializeComponent()
    {
        Shell.SetNavBarIsVisible(this, false);
        BackgroundColor = GetResourceColor("Primary");
        Behaviors.Add(new StatusBarBehavior { StatusBarColor = GetResourceColor("Primary") });

        var rootLayout = new AbsoluteLayout();
        rootLayout.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetResourceColor("Gray100"), GetResourceColor("Black"));

        // Header with background image and title
        var headerGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(85, GridUnitType.Star)),
                new RowDefinition(new GridLength(15, GridUnitType.Star))
            }
        };
        var backgroundImage = new Image
        {
            Source = ImageSource.FromFile("fundo"),
            HorizontalOptions = LayoutOptions.Start
        };
        Grid.SetRow(backgroundImage, 0);
        headerGrid.Children.Add(backgroundImage);
        var titleLabel = new Label
        {
            Text = "NORTE CARGAS",
            FontFamily = "OSBold",
            VerticalOptions = LayoutOptions.Center,
            FontSize = 40,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Colors.White
        };
        Grid.SetRow(titleLabel, 0);
        headerGrid.Children.Add(titleLabel);

        var headerFrame = new Frame
        {
            BackgroundColor = GetResourceColor("Primary"),
            BorderColor = Colors.Transparent,
            CornerRadius = 0,
            Margin = new Thickness(0, -1, 0, 0),
            Padding = new Thickness(0),
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Content = headerGrid
        };
        PlaceProportional(headerFrame, new Rect(0, 0, 1, 0.25));
        rootLayout.Children.Add(headerFrame);

        // Messages bell
        var tapGesture = new TapGestureRecognizer();
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
            new Binding("MensagensCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(VMHome))));
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        var bellFrame = new Frame
        {
            BackgroundColor = Colors.Transparent,
            BorderColor = Colors.Transparent,
            Padding = new Thickness(0),
            Content = new Image
            {
                Source = new FontImageSource { FontFamily = "Fa-Solid", Glyph = "\uF0F3", Color = Colors.White }
            }
        };
        PlaceProportional(bellFrame, new Rect(0.98, 0.01, 0.06, 0.03));
        bellFrame.GestureRecognizers.Add(tapGesture);
        rootLayout.Children.Add(bellFrame);

        // Body
        var bodyLayout = new AbsoluteLayout();

        var userStack = new VerticalStackLayout { Padding = new Thickness(5), Spacing = 5 };
        PlaceProportional(userStack, new Rect(0, 0, 1, 0.15));

        var userLabel = new Label
        {
            LineBreakMode = LineBreakMode.TailTruncation,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold,
            FontSize = 18
        };
        userLabel.SetAppThemeColor(Label.TextColorProperty, GetResourceColor("Gray400"), GetResourceColor("Gray300"));
        userLabel.SetBinding(Label.TextProperty, new Binding("Usuario"));
        userStack.Children.Add(userLabel);

        var dateLabel = new Label
        {
            LineBreakMode = LineBreakMode.TailTruncation,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold,
            FontSize = 14
        };
        dateLabel.SetAppThemeColor(Label.TextColorProperty, GetResourceColor("Gray400"), GetResourceColor("Gray300"));
        dateLabel.SetBinding(Label.TextProperty, new Binding("DtDia"));
        userStack.Children.Add(dateLabel);

        userStack.Children.Add(new BoxView
        {
            Color = GetResourceColor("Gray100"),
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.Fill
        });

        var newsTitleLabel = new Label
        {
            Text = "Novidades",
            FontSize = 16,
            FontAttributes = FontAttributes.Bold,
            TextTransform = TextTransform.Uppercase,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };
        newsTitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("WebViews"));
        userStack.Children.Add(newsTitleLabel);

        var newsSeparator = new BoxView
        {
            Color = GetResourceColor("Gray100"),
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.Fill
        };
        newsSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("WebViews"));
        userStack.Children.Add(newsSeparator);
        bodyLayout.Children.Add(userStack);

        // Weather forecast
        var weatherStack = new VerticalStackLayout { Padding = new Thickness(10) };
        PlaceProportional(weatherStack, new Rect(0, 1, 1, 0.9));
        weatherStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("PrevTempo"));

        var currentWeatherFrame = new Frame
        {
            Padding = new Thickness(0),
            CornerRadius = 10,
            Margin = new Thickness(0, 0, 0, 10)
        };
        currentWeatherFrame.SetAppThemeColor(Microsoft.Maui.Controls.Frame.BorderColorProperty, Colors.Black, Colors.White);
        if (DeviceInfo.Platform == DevicePlatform.Android)
            currentWeatherFrame.HeightRequest = 150;
        else if (DeviceInfo.Platform == DevicePlatform.iOS)
            currentWeatherFrame.HeightRequest = 140;

        var currentWeatherStack = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 10
        };
        var cityLabel = new Label
        {
            TextTransform = TextTransform.Uppercase,
            FontSize = 15,
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.Center
        };
        cityLabel.SetBinding(Label.TextProperty, new Binding("Cidade"));
        currentWeatherStack.Children.Add(cityLabel);

        var temperatureLabel = new Label
        {
            FontSize = 25,
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.Center
        };
        temperatureLabel.SetBinding(Label.TextProperty, new Binding("Temp", stringFormat: "{0} °C"));
        currentWeatherStack.Children.Add(temperatureLabel);

        var conditionLabel = new Label
        {
            FontSize = 15,
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.Center
        };
        conditionLabel.SetBinding(Label.TextProperty, new Binding("Tempo"));
        currentWeatherStack.Children.Add(conditionLabel);

        var currentWeatherGrid = new Grid();
        currentWeatherGrid.Children.Add(currentWeatherStack);
        currentWeatherFrame.Content = currentWeatherGrid;
        weatherStack.Children.Add(currentWeatherFrame);

        var detailsGrid = new Grid
        {
            RowSpacing = 10,
            ColumnSpacing = 10,
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(50, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(50, GridUnitType.Star))
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };
        detailsGrid.Children.Add(CreateWeatherTile(0, 0, "\uF185", "ÍNDICE UV", "IndiceUv", null, "DescricaoIndiceUv", null));
        detailsGrid.Children.Add(CreateWeatherTile(1, 0, "\uF72E", "VENTO", "Vento", "{0} Km/h", "RajadaVento", "Rajadas {0} Km/h"));
        detailsGrid.Children.Add(CreateWeatherTile(0, 1, "\uF773", "UMIDADE", "Umidade", "{0} %", "PontoOrvalho", "Orvalho {0} °C"));
        detailsGrid.Children.Add(CreateWeatherTile(1, 1, "\uF06E", "VISIBILIDADE", "Visibilidade", "{0} Km", "ObstrucaoVisibilidade", null));
        detailsGrid.Children.Add(CreateWeatherTile(0, 2, "\uF624", "PRESSÃO", "Pressao", "{0} Hpa", "TendenciaPressao", null));
        detailsGrid.Children.Add(CreateWeatherTile(1, 2, "\uF2C9", "SENSAÇÃO", "SensacaoTermica", "{0} °C", "VentoFria", "Vento fria: {0} °C"));
        weatherStack.Children.Add(detailsGrid);
        bodyLayout.Children.Add(weatherStack);

        // News list
        var newsScroll = new ScrollView { VerticalScrollBarVisibility = ScrollBarVisibility.Never };
        AbsoluteLayout.SetLayoutFlags(newsScroll, AbsoluteLayoutFlags.All);
        if (DeviceInfo.Platform == DevicePlatform.Android)
            AbsoluteLayout.SetLayoutBounds(newsScroll, new Rect(0, 1, 1, 0.85));
        else if (DeviceInfo.Platform == DevicePlatform.iOS)
            AbsoluteLayout.SetLayoutBounds(newsScroll, new Rect(0, 1, 1, 0.82));
        newsScroll.SetBinding(VisualElement.IsVisibleProperty, new Binding("WebViews"));

        var newsLayout = new VerticalStackLayout { Spacing = -1 };
        newsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("retWebViews"));

        var emptyStack = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Padding = new Thickness(10)
        };
        emptyStack.Children.Add(new Label
        {
            Text = "Sem dados no momento ",
            FontSize = 16,
            FontAttributes = FontAttributes.Bold
        });
        emptyStack.Children.Add(new Image
        {
            Source = new FontImageSource { FontFamily = "Fa-Solid", Glyph = "\uF05E", Size = 20, Color = Colors.Red }
        });
        BindableLayout.SetEmptyView(newsLayout, new ContentView { Content = emptyStack });

        var itemTemplateLoader = new WebViewTemplateLoader { root = this };
        BindableLayout.SetItemTemplate(newsLayout, new DataTemplate(itemTemplateLoader.LoadDataTemplate));

        newsScroll.Content = newsLayout;
        bodyLayout.Children.Add(newsScroll);

        // Refresh overlay
        var refreshOverlay = new BoxView { Opacity = 0.25 };
        refreshOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("RefreshBtn"));
        refreshOverlay.SetAppThemeColor(BoxView.ColorProperty, GetResourceColor("White"), GetResourceColor("Gray900"));
        PlaceProportional(refreshOverlay, new Rect(0, 1, 1, 0.89));
        bodyLayout.Children.Add(refreshOverlay);

        var refreshIndicator = new ActivityIndicator { IsRunning = true };
        refreshIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("RefreshBtn"));
        refreshIndicator.SetAppThemeColor(ActivityIndicator.ColorProperty, GetResourceColor("Gray950"), GetResourceColor("Gray100"));
        PlaceProportional(refreshIndicator, new Rect(0, 0.5, 1, 0.06));
        bodyLayout.Children.Add(refreshIndicator);

        var bodyFrame = new Frame
        {
            Padding = new Thickness(0),
            Margin = new Thickness(10, 0, 10, 5),
            IsClippedToBounds = true,
            Content = bodyLayout
        };
        PlaceProportional(bodyFrame, new Rect(0.5, 1, 1, 0.78));
        rootLayout.Children.Add(bodyFrame);

        Content = rootLayout;
    }

    private static Frame CreateWeatherTile(int column, int row, string glyph, string title,
        string valuePath, string valueFormat, string detailPath, string detailFormat)
    {
        var icon = new FontImageSource { FontFamily = "Fa-Solid", Size = 15, Glyph = glyph };
        icon.SetAppThemeColor(FontImageSource.ColorProperty, Colors.Black, Colors.White);

        var titleStack = new HorizontalStackLayout { Spacing = 5 };
        titleStack.Children.Add(new Image { Source = icon });
        titleStack.Children.Add(new Label { FontAttributes = FontAttributes.Bold, FontSize = 15, Text = title });

        var valueLabel = new Label { FontSize = 25, FontAttributes = FontAttributes.Bold };
        // A null format shows the bound value as is; the tile lands in the grid cell given by
        // column and row.
        valueLabel.SetBinding(Label.TextProperty, new Binding(valuePath, stringFormat: valueFormat));

        var detailLabel = new Label { FontSize = 15, FontAttributes = FontAttributes.Bold };
        detailLabel.SetBinding(Label.TextProperty, new Binding(detailPath, stringFormat: detailFormat));

        var tileStack = new VerticalStackLayout();
        tileStack.Children.Add(titleStack);
        tileStack.Children.Add(valueLabel);
        tileStack.Children.Add(detailLabel);

        var tileFrame = new Frame
        {
            Padding = new Thickness(10),
            CornerRadius = 10,
            Content = tileStack
        };
        tileFrame.SetAppThemeColor(Microsoft.Maui.Controls.Frame.BorderColorProperty, Colors.Black, Colors.White);
        Grid.SetColumn(tileFrame, column);
        Grid.SetRow(tileFrame, row);
        return tileFrame;
    }

    private static void PlaceProportional(BindableObject view, Rect bounds)
    {
        // With the All flag every bounds value is a proportion of the parent, so Rect(0, 1, 1,
        // 0.9) fills the full width and 90% of the height, anchored to the bottom.
        AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.All);
        AbsoluteLayout.SetLayoutBounds(view, bounds);
    }

    private static Color GetResourceColor(string key)
    {
        // Fails if the key is missing or its value is not a Color.
        return (Color)Application.Current!.Resources[key];
    }
}
