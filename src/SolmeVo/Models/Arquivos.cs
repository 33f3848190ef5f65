namespace SolmeVo.Models;

/// <summary>
/// A file kept for a load (ticket photo, invoice); the bytes are fetched by Id.
/// </summary>
public class Arquivos
{
    public int Id { get; set; }
    public string NomeArquivo { get; set; }
}
