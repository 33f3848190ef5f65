namespace MauiOrdens.Models;

/// <summary>
/// Reply of the load post: the id of the transaction recorded and the server's message.
/// </summary>
public class GetMsgCarga
{
	public int Id {get;set;}
	public string Mensagem {get;set;}
}
