// Stand-in for Plugin.Calendars: the phone's calendars and their events, kept in a file in the
// phone's data folder (the home folder of the phone process).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Plugin.Calendars.Abstractions
{
    public class Calendar
    {
        public string Name { get; set; }
        public string ExternalID { get; set; }
        public string Color { get; set; }
        public bool CanEditEvents { get; set; }
        public bool CanEditCalendar { get; set; }
    }

    public class CalendarEventReminder
    {
        public TimeSpan TimeBefore { get; set; } = TimeSpan.FromMinutes(15);
    }

    public class CalendarEvent
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDay { get; set; }
        public string ExternalID { get; set; }
        public string CalendarID { get; set; }
        /// <summary>
        /// Reminders are only saved with the event in this stub: nothing here ever fires them,
        /// unlike the library, which hands them to the phone's calendar.
        /// </summary>
        public IList<CalendarEventReminder> Reminders { get; set; } = new List<CalendarEventReminder>();
    }

    public interface ICalendars
    {
        Task<IList<Calendar>> GetCalendarsAsync();
        Task<CalendarEvent> GetEventByIdAsync(string externalId);
        Task<bool> DeleteEventAsync(Calendar calendar, CalendarEvent calendarEvent);
        Task<Calendar> CreateCalendarAsync(string calendarName, string color = null);
        Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent);
    }
}

namespace Plugin.Calendars
{
    using Plugin.Calendars.Abstractions;

    public static class CrossCalendars
    {
        public static ICalendars Current { get; } = new CalendarsImplementation();
    }

    public class CalendarsImplementation : ICalendars
    {
        class Data
        {
            public List<Calendar> Calendars { get; set; } = new List<Calendar>();
            public List<CalendarEvent> Events { get; set; } = new List<CalendarEvent>();
        }

        /// <summary>
        /// Calendars and events live in one JSON file under the user profile, which is read in full
        /// on every call and rewritten on every change, where the library works on the phone's own
        /// calendar store.
        /// </summary>
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "calendars.json");

        static Data Load() => File.Exists(FilePath) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(FilePath)) : new Data();

        static void Save(Data data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        public Task<IList<Calendar>> GetCalendarsAsync() => Task.FromResult<IList<Calendar>>(Load().Calendars);

        public Task<CalendarEvent> GetEventByIdAsync(string externalId) =>
            Task.FromResult(Load().Events.FirstOrDefault(e => e.ExternalID == externalId));

        public Task<bool> DeleteEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            var data = Load();
            var removed = data.Events.RemoveAll(e => e.ExternalID == calendarEvent.ExternalID && e.CalendarID == calendar.ExternalID) > 0;
            Save(data);
            return Task.FromResult(removed);
        }

        public Task<Calendar> CreateCalendarAsync(string calendarName, string color = null)
        {
            var data = Load();
            var calendar = new Calendar { Name = calendarName, Color = color, ExternalID = Guid.NewGuid().ToString(), CanEditEvents = true, CanEditCalendar = true };
            data.Calendars.Add(calendar);
            Save(data);
            return Task.FromResult(calendar);
        }

        public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            var data = Load();
            if (!data.Calendars.Any(c => c.ExternalID == calendar.ExternalID && c.CanEditEvents))
                throw new ArgumentException("Cannot add events to this calendar", nameof(calendar));
            data.Events.RemoveAll(e => calendarEvent.ExternalID != null && e.ExternalID == calendarEvent.ExternalID);
            calendarEvent.ExternalID = calendarEvent.ExternalID ?? Guid.NewGuid().ToString();
            calendarEvent.CalendarID = calendar.ExternalID;
            data.Events.Add(calendarEvent);
            Save(data);
            return Task.CompletedTask;
        }
    }
}
