/*
 * Holds one schedule day by number, name and date, with a time-slot list that starts empty rather
 * than null.
 */
using System.Collections.ObjectModel;

namespace DrariVia.Models
{
    public class Schedule
    {
        public short Number_day { set; get; }
        public string Name_day { set; get; }
        public string Date_schedule { set; get; }


        public ObservableCollection<ScheduleTime> List_scheduleTime = new ObservableCollection<ScheduleTime>();

    }
}
