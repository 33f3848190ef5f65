/*
 * Describes a product with a description, a supplier, unit and group ids, colours, search text and
 * a last value as double?.
 */
using System;
namespace MauiOrdens.Models;

public class Produto : Default
{
	public string Descricao {get;set;}
	public string Fornecedor {get;set;}
	public int? UnidadeId {get;set;}
	public int? ItemGrupoId {get;set;}
	/// <summary>
	/// CorFundo is a string but CorFonte is an untyped object, so the two are read differently.
	/// </summary>
	public string CorFundo {get;set;}
	public Object CorFonte{get;set;}
	public int? Integra {get;set;}
	public Object Unidade {get;set;}
	public Object ItemGrupo {get;set;}
	public Object ItemEmpresa {get;set;}
	public Object ItemValor {get; set;}
	public string Pesquisa {get; set;}
	public double? UltimoValor {get; set;}
}
