/*
 * Holds user identity, contact and device data with a token, an optional validity date and
 * nullable flags, without the Default base.
 */
using System;
namespace MauiOrdens.Models;

public class UsuarioInfo {
	public int Id { get; set; }
	public string Nome { get; set; }
	public string CnpjCpf { get; set; }
	public bool Cadastrado { get; set;}
	public string Celular { get; set; }
	public string Token { get; set; }
	public DateTime? Validade {get; set;}
	/// <summary>
	/// Validado and Assinado are bool?, so each can be true, false or null.
	/// </summary>
	public bool? Validado {get; set;}
	public string Device {get; set;}
	public bool? Assinado {get; set;}
	
}
