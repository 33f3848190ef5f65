/*
 * Holds the transport data of a load: party and vehicle ids, freight fields and a list of
 * per-plate weights.
 */
using System;
using System.Collections.Generic;
namespace MauiOrdens.Models;

public class CargaTran : Default
{
	public int? CargaDadoId{get;set;}
	public int? TransportadoraId{get;set;}
	public int? MotoristaId{get;set;}
	public int? EmbarcadorId{get;set;}
	public int? VeiculoId{get;set;}
	public bool FreteDefinir {get;set;}
	public double? ValorFrete{get;set;}
	public Object CargaDado {get;set;}
	/// <summary>
	/// Transportadora and Motorista share the Destino type.
	/// </summary>
	public Destino Transportadora {get;set;}
	public Destino Motorista {get;set;}
	public Object Embarcador {get;set;}
	public Veiculo Veiculo {get;set;}
	/// <summary>
	/// Null until assigned; each CargaTranPlaca carries its own weights and can point back here.
	/// </summary>
	public List<CargaTranPlaca> CargaTranPlaca {get;set;}
}
