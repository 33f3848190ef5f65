/*
 * Holds a full load with its header fields, related objects, child lists and totals; the ids are
 * nullable, while the flags and totals default to false or zero.
 */
using System;
using System.Collections.Generic;
namespace MauiOrdens.Models;

public class RetCarga : Default
{
	public int? CargaConfigId {get;set;}	
	public int? DestinoId {get;set;}
	public string DescrDestino {get;set;}
	/// <summary>
	/// Embarque, Descarga and DataConclusao are not nullable, so any left unset reads
	/// DateTime.MinValue.
	/// </summary>
	public DateTime Embarque {get;set;}
	public DateTime Descarga { get;set; }
	public int? LocalEmbarqueId {get;set;}
	public int? LocalEstoqueId {get;set;}	
	public int? LocalId {get;set;}
	public string DescrLocalEmbarque {get;set;}	
	public string DescrRestricao {get;set;}
	public string Observacao {get;set;}
	public bool Restricao {get;set;}
	public int? Integra {get;set;}
	/// <summary>
	/// This is an int? while CargaEmbarque.Autorizacao is a long?, so copying from there needs an
	/// explicit cast.
	/// </summary>
	public int? Autorizacao {get;set;}
	public bool Cancelado {get;set;}
	public bool Email {get;set;}
	public int? CargaTipoStatusId {get;set;}
	public bool Excesso {get; set;}
	public int? CargaDadoOrigId {get; set;}
	public Object TipoFrete {get;set;}
	public DateTime DataConclusao {get; set;}
	public int? VeiculoTipoRelacionamentoId {get;set;}
	public bool Retencao {get;set;}
	public int? CargaDemandaLoteId {get;set;}
	public int? CargaTerminalId {get;set;}
	public int? EmpresaId {get; set;}
	public Empresa Empresa {get;set;}
	public Destino Destino { get; set; }
	public CargaConfig CargaConfig { get; set; }
	public CargaTipoStatus CargaTipoStatus { get; set; }
	public Local Local { get; set; }
	public Object? CargaDemandaLote {get; set;}
	public CargaTerminal CargaTerminal {get; set;}
	/// <summary>
	/// These lists are null until assigned, so iterate them only after a null check.
	/// </summary>
	public List<CargaItem>? CargaItem {get; set;}
	public List<CargaTran>? CargaTran {get; set;}
	public Object? CargaStatus {get; set;}
	public List<CargaTransacao> CargaTransacoes { get; set; }
	public List<CargaCtrc> CargaCtrcs {get; set;}
	public object VeiculoTipoRelacionamento {get; set;}
	public List<CargaRecusa> CargaRecusas {get; set;}
	public string DispNome { get; set; }
	/// <summary>
	/// QdeEmbarques and the Peso totals are decimal and start at zero, and no code here computes
	/// them.
	/// </summary>
	public decimal QdeEmbarques {get; set;}
	public decimal PesoCarga { get; set; }
	public decimal PesoDescarga { get; set; }
	public decimal PesoNota { get; set; }
	public decimal PesoRomaneio { get; set; }
	public decimal PesoRetencao { get; set; }
	/// <summary>
	/// MapaDescarga, ComDesc and SemDesc are independent flags, and nothing here keeps ComDesc and
	/// SemDesc exclusive.
	/// </summary>
	public bool MapaDescarga { get; set; }
	public bool ComDesc { get; set; }
	public bool SemDesc { get; set; }
}
