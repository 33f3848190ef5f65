namespace SolmeVo.Models;

/// <summary>
/// An e-mail the server sends for the app: support requests and load files.
/// </summary>
public class EmailMesage
{
    public string Remetente { get; set; }
    public string Assunto { get; set; }
    public string Mensagem { get; set; }
    public List<Destinatario> Destinatarios { get; set; }
}

public class Destinatario
{
    public string Nome { get; set; }
    public string Email { get; set; }
}
