/*
 * Pairs a terminal id with a MotoristaId, each beside its related object.
 */
using System;
namespace MauiOrdens.Models;

public class CargaTerminalBloqMotorista : Default
{
	public int? CargaTerminalId {get;set;}
	public int? MotoristaId {get;set;} 
	public CargaTerminal CargaTerminal {get;set;}
	public Object Motorista {get;set;}
}
