/*
 * Records one transaction on a load with its company, local, type, double? quantity, note and file
 * id, and mostly untyped related objects.
 */
using System;
namespace MauiOrdens.Models;

public class CargaTransacao: Default
{
	public int? CargaDadoId {get;set;}
	public int? EmpresaId {get;set;}
	public int? LocalId {get;set;}
	public int? TransacaoTipoId {get;set;}
	public double? Quantidade {get;set;}
	public string Observacao {get;set;}
	public int? ArquivoId {get;set;}	
	public Object? CargaDado {get;set;}
	public Object? TransacaoTipo {get;set;}	
	public Object? Arquivo {get;set;}
	public Object? Local {get;set;}
	public Empresa Empresa {get;set;}

}
