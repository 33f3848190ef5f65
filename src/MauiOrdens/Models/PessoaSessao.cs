/*
 * Holds session data (user names, an internal code, contact fields and a claims list) under
 * lowercase property names and without the Default base.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MauiOrdens.Models;

public class PessoaSessao
{
	public int Id {get; set;}	
	public string loginMsg { get; set;}
	public string username { get; set; }
	public string fullName { get; set; }
	public int? internalCode { get; set;}
	public string internalUser { get; set;}
	public string email { get; set; }
	public string phone { get; set;}
	/// <summary>
	/// Null until assigned, so check it before iterating.
	/// </summary>
	public List<string> claims { get; set; }
}
