/*
 * Gives the shape used to deserialize a current-conditions reply: a list of results, each holding
 * readings that pair a number with its unit, wind values nested under speed, and the pressure
 * trend as text.
 */
namespace SolmeVo.Models;

/// <summary>
/// Reply of the Azure Maps current-conditions call (weather/currentConditions/json); the names
/// follow its JSON.
/// </summary>
public class WeatherModelNew
{
    public List<CurrentConditions> results { get; set; }

    public class CurrentConditions
    {
        public string phrase { get; set; }
        public Valor temperature { get; set; }
        public Valor apparentTemperature { get; set; }
        public Valor windChillTemperature { get; set; }
        public Valor dewPoint { get; set; }
        public int relativeHumidity { get; set; }
        public Vento wind { get; set; }
        public Vento windGust { get; set; }
        public int uvIndex { get; set; }
        public string uvIndexPhrase { get; set; }
        public Valor visibility { get; set; }
        public string obstructionsToVisibility { get; set; }
        public Valor pressure { get; set; }
        public Tendencia pressureTendency { get; set; }
    }

    public class Valor
    {
        /// <summary>
        /// The number is in the unit named by unit; the API in this document always fills C, km/h,
        /// km or mb.
        /// </summary>
        public double value { get; set; }
        public string unit { get; set; }
    }

    public class Vento
    {
        public Valor speed { get; set; }
    }

    public class Tendencia
    {
        public string localizedDescription { get; set; }
    }
}
