namespace MauiOrdens.Services;

/// <summary>
/// Watches the connection while the page lives and tells that page when the internet drops.
/// </summary>
public class Conectividade
{
	readonly Page _page;

	public Conectividade(Page page)
	{
		_page = page;
		Connectivity.Current.ConnectivityChanged += Connectivity_ConnectivityChanged;
	}

	async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
	{
		if (e.NetworkAccess != NetworkAccess.Internet)
			await _page.DisplayAlert("Atenção", "Sem conexão de internet!", "OK");
	}
}
