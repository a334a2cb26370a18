/*
 * Names the six appointment calendar views: everything, scheduled today, scheduled in the next
 * seven days, all scheduled, pending, and past appointments.
 */
using System.Web;

using ralmeVio.Web;

using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;

namespace ralmeVio
{
    namespace Web
    {
        /// <summary>
        /// Specifies the views in the Appointments Calendar
        /// </summary>
        public enum AppointmentsView
        {
            All,
            AllTodayScheduledAppointments,
            AllNext7DaysScheduledAppointments,
            AllScheduledAppointments,
            AllPendingAppointments,
            AllPastAppointments
        }
    }
}
