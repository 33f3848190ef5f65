/*
 * Holds one embarque line: nullable ids with their related objects, quantities and note data, then
 * non-nullable flags and values that start at false or zero.
 */
using System;
namespace MauiOrdens.Models;

public class CargaEmbarque : Default
{
	public int? CargaItemId {get;set;}
	public int? CargaConfigId {get;set;}
	public int? EmpresaId {get;set;}
	public int? LocalId {get;set;}
	public int? Integra {get;set;}
	public long? Autorizacao {get;set;}
	/// <summary>
	/// Quantidade is double? while QuantidadeNota is decimal?, so comparing or copying between them
	/// needs an explicit conversion.
	/// </summary>
	public double? Quantidade {get;set;}
	public object? Observacao {get;set;}
	public int? CargaLoteId {get; set;}
	public bool SendEmail {get; set;}	
	public int? NumNota {get;set;}
	public int? SeqNota {get;set;}
	public decimal? QuantidadeNota { get; set; }

	public CargaConfig CargaConfig {get;set;}
	public Empresa Empresa {get;set;}
	public CargaItem CargaItem {get;set;}
	public Object? CargaLote {get;set;}
	public Local Local {get;set;}
	
	/// <summary>
	/// These flags default to false, and nothing here keeps pairs such as ComPeso/SemPeso or
	/// AutTrue/AutFalse exclusive, so callers must set each one.
	/// </summary>
	public bool EnableDt {get; set;}
	public bool EnableCarga { get; set; }
	public double QtdCarga { get; set; }
	public bool ComPeso {get; set;}
	public bool SemPeso {get; set;}	
	public bool MapaCarga {get; set;}
	public bool EmbarqueVisible {get; set;}
	public bool EmbarqueNao {get;set;}
	public int IdAgendamento {get;set;}
	public bool AutTrue {get; set;}
	public bool AutFalse {get; set;}
	public string Produto {get; set;}

}
