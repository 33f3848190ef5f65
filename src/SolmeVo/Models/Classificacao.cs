namespace SolmeVo.Models;

/// <summary>
/// Grain classification of a vehicle's load at a branch.
/// </summary>
public class Classificacao
{
    public int Id { get; set; }
    public string LocalEmbarque { get; set; }
    public string Produto { get; set; }
    public string Placa { get; set; }
    public string Filial { get; set; }
    public decimal Umidade { get; set; }
    public decimal Impureza { get; set; }
    public decimal Quebrado { get; set; }
    public DateTime DataCriacao { get; set; }
}
