/*
 * Holds one refusal record with ids, decimal amounts, a note, a date and a cancel flag, plus the
 * related objects.
 */
using System;
namespace MauiOrdens.Models;

public class CargaRecusa: Default
{	
	public int? CargaDadoId {get;set;}
	public int? LocalId {get;set;}
	public int? DestinoId {get;set;}
	public int? VeiculoId {get;set;}
	public int? Integra {get;set;}
	public int? CargaTerminalId {get;set;}
	public int? NumNota {get;set; }
	public decimal? Quantidade {get;set;}
	public decimal? ValorFrete {get;set;}
	public string Observacao {get;set;}
	/// <summary>
	/// Not nullable, so when left unset it holds DateTime.MinValue; Cancelada likewise stays false.
	/// </summary>
	public DateTime DataDescarga {get;set;}
	public bool Cancelada {get;set;}
	public object CargaDado {get;set;}
	public Local Local {get;set;}
	public object Destino {get;set;}
	public Veiculo Veiculo {get;set;}	
	public CargaTerminal CargaTerminal {get;set;}
}
