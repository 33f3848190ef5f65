/*
 * Records a status entry with a description, a position stored as strings, and nullable ids for
 * its load and status type.
 */
using System;
namespace MauiOrdens.Models;

public class CargaStatus: Default
{
	public int? CargaDadoId {get;set;}
	public int? CargaTipoStatusId {get;set;}
	public string Descricao {get;set;}
	public string Latitude {get;set;}
	public string Longitude {get;set;}
	public Object CargaDado {get;set;}
	public CargaTipoStatus CargaTipoStatus {get;set;}
}
