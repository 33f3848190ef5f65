/*
 * Pairs a terminal id with a vehicle id, along with both related objects.
 */
namespace MauiOrdens.Models;

public class CargaTerminalBloqVeiculo : Default
{
	public int? CargaTerminalId {get;set;}
	public int? VeiculoId {get;set;} 
	public CargaTerminal CargaTerminal {get;set;}
	public Veiculo Veiculo {get;set;}
}
