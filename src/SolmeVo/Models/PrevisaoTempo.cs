namespace SolmeVo.Models;

/// <summary>
/// Reply of the reverse-geocoding call (Nominatim jsonv2): the place of a coordinate.
/// </summary>
public class PrevisaoTempo
{
    public Endereco Address { get; set; }

    public class Endereco
    {
        public string Town { get; set; }
        public string State { get; set; }
    }
}
