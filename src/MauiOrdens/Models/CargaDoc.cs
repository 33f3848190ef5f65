/*
 * Pairs two nullable ids with untyped objects for the records they point to.
 */
using System;
namespace MauiOrdens.Models;

public class CargaDoc : Default
{
	public int? CargaDadoId {get;set;}
	public int? ArquivoId {get;set;}
	public Object CargaDado {get;set;}
	public Object Arquivo {get; set;}
}
