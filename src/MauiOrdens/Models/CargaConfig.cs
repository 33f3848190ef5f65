namespace MauiOrdens.Models;

/// <summary>
/// Configuration a shipment and its embarques were created under.
/// </summary>
public class CargaConfig : Default
{
	public string Descricao {get;set;}
}
