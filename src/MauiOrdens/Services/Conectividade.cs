namespace MauiOrdens.Services;

/// <summary>
/// Watches the connection while the app runs and tells the page in front when the internet drops.
/// </summary>
public class Conectividade
{
	public Conectividade(Page page)
	{
		Connectivity.Current.ConnectivityChanged += Connectivity_ConnectivityChanged;
	}

	async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
	{
		if (e.NetworkAccess != NetworkAccess.Internet)
			await Application.Current.MainPage.DisplayAlert("Atenção", "Sem conexão de internet!", "OK");
	}
}
