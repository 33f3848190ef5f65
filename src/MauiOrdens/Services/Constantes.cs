namespace MauiOrdens.Services;

/// <summary>
/// Addresses and credentials the services use. Here they point at the API stand-in
/// (stubs/SolmeVo.Api) on this machine.
/// </summary>
public static class Constantes
{
	public static string endUrlSys = "http://127.0.0.1:5180";
	public static string endUrlAuth = "http://127.0.0.1:5180/auth/login";
	public static string apiCod = "YXBwbW90b3Jpc3RhOnN0YW5kaW4=";
	public static string apiCodAuth = "app-motorista";
	public static string ApiId = "stand-in-key";
	/// <summary>Scheme and host of the weather service and of the reverse-geocoding service.</summary>
	public static string endUrlTempo = "http://127.0.0.1:5180";
	public static string endUrlCidade = "http://127.0.0.1:5180";
}
