namespace MauiOrdens.Models;

/// <summary>
/// Freight document (CT-e) issued for a shipment.
/// </summary>
public class CargaCtrc : Default
{
	public int? CargaDadoId {get;set;}
	public int? NumCtrc {get;set;}
}
