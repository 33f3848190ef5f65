/*
 * Holds one item of a load with nullable ids, two double? weights and its list of CargaEmbarque.
 */
using System.Collections.Generic;

namespace MauiOrdens.Models;

public class CargaItem : Default
{
	public int? CargaDadoId {get;set;}
	public int? ProdutoId {get;set;}
	public double? PesoBalanca {get; set;}
	public double? PesoOrdem {get; set;}
	public object CargaDado {get; set;}
	/// <summary>
	/// Null until assigned; each entry can point back here through CargaEmbarque.CargaItem, so a
	/// filled graph may be cyclic.
	/// </summary>
	public List<CargaEmbarque>? CargaEmbarque {get;set;}
	public Produto Produto {get;set;}
}
