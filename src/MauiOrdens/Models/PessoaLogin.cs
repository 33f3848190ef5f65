/*
 * Carries a username, a password and a token, without the Default base fields.
 */
using System.ComponentModel.DataAnnotations;

namespace MauiOrdens.Models;

public class PessoaLogin
{
	public string Username {get; set;}
	public string Password {get; set;}
	public string Token {get; set;}
}
