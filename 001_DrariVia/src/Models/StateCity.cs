/*
 * One row that is either a state or a city, told apart by Is_state.
 */
namespace DrariVia.Models
{
    public class StateCity
    {
        public int Pkey { get; set; }
        public int Pk_state { get; set; }
        public string Name_city_state { get; set; }
        public bool Is_state { get; set; }
    }
}
