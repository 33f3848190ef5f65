/*
 * Stores the gross and net weight of one vehicle within a CargaTran, linked to both by nullable
 * ids.
 */
namespace MauiOrdens.Models;

public class CargaTranPlaca : Default
{
	public int? CargaTranId {get;set;}
	public int? VeiculoId {get;set;}
	public double? PesoBruto {get;set;}
	public double? PesoLiquido {get;set;}
	public CargaTran CargaTran {get;set;}	
	public Veiculo Veiculo {get;set;}	
}
