namespace MauiOrdens.Models;

/// <summary>
/// Status type of a shipment; Id drives the unloading flags and Descricao is shown on the card.
/// </summary>
public class CargaTipoStatus : Default
{
	public string Descricao {get;set;}
}
