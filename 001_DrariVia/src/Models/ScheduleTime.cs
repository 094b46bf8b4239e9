/*
 * Plain pair of a schedule key and its time text.
 */
namespace DrariVia.Models
{
    public  class  ScheduleTime
    {
        public int Pk_schedule { get; set; }
        public string Time_schedule { get; set; }
    }
}
