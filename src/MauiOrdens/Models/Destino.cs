/*
 * Holds a party record: names, address parts, document numbers, coordinates as double? and many
 * untyped related collections.
 */
using System;
namespace MauiOrdens.Models;

public  class Destino: Default
{	
	public int? Integra {get;set;}
	public int? IntegraEndereco {get;set;}
	public int? Principal {get;set;}
	public string Nome {get;set;}
	public string Apelido {get;set;}
	public string Endereco {get;set;}
	public string Numero {get;set;}
	public string Bairro {get;set;}
	/// <summary>
	/// Stored as long?, so leading zeros are not kept, unlike Local.Cep, which is a string.
	/// </summary>
	public long? Cep {get;set;}
	public int? MunicipioId {get;set;}
	public string CnpjCpf {get;set;}
	public string Inscricao {get;set;}	
	/// <summary>
	/// Not nullable, so an unset Nascimento reads as DateTime.MinValue.
	/// </summary>
	public DateTime Nascimento {get;set;}
	public string Complemento {get;set;}
	public double? Latitude {get;set;}
	public double? Longitude {get;set;}
	public bool Agendamento {get;set;}
	public string DispNome {get; set;}
	public Object Municipio {get;set;}
	public Object PessoaEnderecos {get;set;}
	public Object PessoaRamoAtividades {get;set;}
	public Object PessoaOcorrencias {get;set; }
	public Object PessoaEmpresas {get; set;}
	public Object PessoaDocumentos {get; set;}
	public Object PessoaContatos {get; set;}
	public Object PessoaMotoristas {get;set; }
	public Object VeiculosPessoa {get;set;}
}
