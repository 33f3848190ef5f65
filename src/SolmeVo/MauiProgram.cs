/*
 * Builds the MAUI app around App, adds the community toolkit and registers three font files under
 * the short aliases that FontFamily values refer to.
 */
using CommunityToolkit.Maui;

namespace SolmeVo;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("fa-solid-900.ttf", "Fa-Solid");
                fonts.AddFont("OpenSans-Bold.ttf", "OSBold");
                fonts.AddFont("OpenSans-Regular.ttf", "OSRegular");
            });
        return builder.Build();
    }
}
