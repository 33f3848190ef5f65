/*
 * Carries an image string with a quantity, ids, a user, a file type, a position and two dates,
 * without the Default base.
 */
using System;

namespace MauiOrdens.Models;

public class PostApp
{
	public int Id {get;set;}
	public string Imagem {get;set;}
	public Double Quantidade {get;set;}
	public int? LocalId {get;set;}
	public int EmpresaId {get;set;}
	public string Usuario {get;set;}
	public int ArquivoTipoId {get;set;}
	public string Latitude {get;set;}
	public string Longitude {get;set; }
	/// <summary>
	/// Neither date is set here, so both read DateTime.MinValue until assigned.
	/// </summary>
	public DateTime DataDescarga {get;set; }
	public DateTime DataEnvio {get;set; }
}
