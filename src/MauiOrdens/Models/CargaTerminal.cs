/*
 * Describes a terminal with a description, a position stored as strings, nullable region and
 * person ids, and an optional decimal tolerance and maximum weight.
 */
namespace MauiOrdens.Models;

public class CargaTerminal : Default
{
	public string Descricao { get; set; }
	public string Longitude { get; set; }
	public string Latitude { get; set; }
	public int? RegiaoId { get; set; }
	public int? PessoaId { get; set; }
	public decimal? PercTolerancia { get; set; }
	public decimal? PesoMaximo { get; set; }
	public object? Regiao { get; set; }
	public object? Pessoa { get; set; }
}
