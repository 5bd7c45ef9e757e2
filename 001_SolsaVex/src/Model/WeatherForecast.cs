/*
 * A type with no members.
 */
namespace SolsaVex.Model
{
    public class WeatherForecast
    {
    }
}
