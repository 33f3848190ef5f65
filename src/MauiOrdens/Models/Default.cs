/*
 * Base class that gives models an Id, a user and two timestamps.
 */
using System;
namespace MauiOrdens.Models;

public class Default
{
	public int Id {get; set;}
	public string Usuario {get;set;}
	public DateTime DataCriacao {get;set;}
	public DateTime DataAtualizacao {get;set;}

	public Default()
	{
		// A single local DateTime.Now reading, so both timestamps start equal; any setter that
		// runs later replaces them.
		DataCriacao = DataAtualizacao = DateTime.Now;	
	}
}
