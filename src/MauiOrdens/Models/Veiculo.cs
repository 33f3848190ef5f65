/*
 * Describes a vehicle with its plate, registration numbers, year, weights as double?, type ids,
 * flags and many untyped related objects.
 */
using System;
namespace MauiOrdens.Models;

public class Veiculo: Default
{
	public string Descricao {get;set;}
	public string Placa {get;set;}
	public int? Ano {get;set;}
	public string Renavam {get; set;}
	public string Chassi {get; set;}
	public int? MunicipioId {get; set;}
	/// <summary>
	/// These are vehicle-level weights; CargaTranPlaca keeps its own PesoBruto and PesoLiquido per
	/// transport, and this class does not update those. Pesoliquido is spelled with a lowercase l.
	/// </summary>
	public double? PesoBruto {get; set;}
	public double? Pesoliquido {get; set;}
	public string Tag {get; set;}	
	/// <summary>
	/// Ativo and LiberarAbst are plain bools and default to false.
	/// </summary>
	public bool Ativo {get; set;}
	public int? VeiculoTipoId {get; set;}
	public int? VeiculoMarcaId {get; set;}
	public int? VeiculoModeloId {get; set;}	
	public int? CombustivelId {get; set;}
	public bool LiberarAbst {get; set;}
	public int? VeiculoTipoRelacionamentoId {get; set;}
	public Object Combustivel {get;set;}
	public Object VeiculoTipo {get;set;}
	public Object VeiculoMarca {get;set;}
	public Object VeiculoModelo {get;set;}
	public Object Municipio {get;set;}
	public Object VeiculoTipoRelacionamento {get;set;}
	public Object VeiculoOcorrencias {get;set;}
	public Object VeiculosPessoa {get;set;}
	public Object VeiculosEmpresas {get;set;}
	public Object VeiculosRelacionados {get;set;}
	public Object VeiculoAcessos {get;set;}
	public string DescrExibicao {get;set;}	
}
