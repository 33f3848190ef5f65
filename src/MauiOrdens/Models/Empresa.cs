/*
 * Holds a company record with names, tax id, address parts and flags, plus an optional link to
 * another Empresa.
 */
using System;
namespace MauiOrdens.Models;

public class Empresa: Default
{
	public string RazaoSocial {get;set;}
	public string NomeFantasia {get;set;}
	public string Cnpj {get;set;}
	public string Endereco {get;set;}
	public string Numero {get;set;}
	public string Bairro {get;set;}
	public string Complemento {get;set;}
	public int? MunicipioId {get;set;}
	public int? Integra {get;set;}
	public bool EfetuaCompra {get;set;}
	public int? EmpresaAutomacaoId {get;set;}
	public int? QdeBalanca {get;set;}
	 /// <summary>
	 /// Has the same type as this class, so companies can nest; it stays null until assigned.
	 /// </summary>
	 public Empresa EmpresaAutomacao {get;set;}
	public Object Municipio {get;set ;}
	public Object EmpresaUsers {get;set; }

}
