namespace SolmeVo.Models;

/// <summary>
/// An entry of the services menu; NomePagina names the page in SolmeVo.Views that it opens.
/// </summary>
public class MenuApp
{
    public int Id { get; set; }
    public string Descricao { get; set; }
    public string NomePagina { get; set; }
}
