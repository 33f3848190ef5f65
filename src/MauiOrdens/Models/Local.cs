/*
 * Describes a location with address fields, coordinates stored as strings, decimal capacities and
 * an optional person id.
 */
using System;
namespace MauiOrdens.Models;

public class Local : Default
{
	public string Descricao {get;set;}
	public int? MunicipioId {get;set;}
	public Object Telefone {get;set;}
	public Object Endereco {get;set;}
	public string Numero {get;set;}
	public Object Bairro {get;set;}
	public string Cep {get;set;}
	public string Latitude {get;set;}
	public string Longitude {get; set;}
	public decimal? CapacBalanca {get;set;}
	public decimal? CapacEmbarque {get;set;}
	public int? PessoaId {get; set;}
	/// <summary>
	/// Autorizacao defaults to false, while Transitorio is a bool? and so can also be null.
	/// </summary>
	public bool Autorizacao {get; set;}
	public bool? Transitorio {get; set;}
	public Object Municipio {get;set;}
	public Object Pessoa {get;set;}
	public Object LocalEmpresa {get; set;}
}
