/*
 * Pairs a terminal id with a VeiculoTipoRelacionamentoId and keeps the second relation as an
 * untyped object.
 */
using System;
namespace MauiOrdens.Models;

public class CargaTerminalBloqTipoRelac : Default
{
	public int? CargaTerminalId {get;set;}
	public int? VeiculoTipoRelacionamentoId {get;set;} 
	public CargaTerminal CargaTerminal {get;set;}

	public Object VeiculoTipoRelacionamento {get;set;}
}
