/*
 * Lets the user copy school calendar activities into a device calendar and keeps the activity list
 * in step with the server. ExecuteLoadScheduleCommand fetches activities, stores them in the local
 * realm and rebinds the ListView. AddEventCommand checks calendar permission and asks for
 * confirmation, then AddEvent picks a target calendar, writes one event per day and records each
 * written event through SaveEventID. Saved records live in eventIdList and are persisted as JSON
 * under the "Saved Event" application property, reloaded by GetListOfSavedEvents. ValidateEvent
 * consults these records to detect events already saved for the same activity, or in range mode to
 * delete them.
 */
using DALSALIA.Models;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Realms;
using System.Collections.ObjectModel;
using Microsoft.AppCenter.Crashes;
using Calendar = Plugin.Calendars.Abstractions.Calendar;
using Xamarin.Forms;

namespace DALSALIA.ViewModels
{
    public class CalendarViewModel : BaseViewModel
    {
       
        /// <summary>
        /// Items bound to MainListView, filled from realm by GetAllActivities or
        /// ExecuteLoadScheduleCommand.
        /// </summary>
        public ObservableCollection<SchoolCalendarModel> Activities;
       

        public Command LoadActivities { get; set; }

        public Command AddEventCommand { get; set; }

        List<int> acceptedAndroidCalendarList = new List<int>();
        List<Plugin.Calendars.Abstractions.Calendar> acceptedIOSCalendarList = new List<Plugin.Calendars.Abstractions.Calendar>();
        /// <summary>
        /// The calendar chosen in AddEvent; it is cleared on each call, gets at most one entry, and
        /// that entry is read through First().
        /// </summary>
        List<Calendar> acceptedCalendarList = new List<Calendar>();
        /// <summary>
        /// Saved records for the activity currently being added, taken from eventIdList by rootId
        /// in AddEvent and walked by ValidateEvent.
        /// </summary>
        List<EventID> Events;
        /// <summary>
        /// In-memory copy of every saved record; SaveEventID appends to it and persists it,
        /// GetListOfSavedEvents replaces it from storage.
        /// </summary>
        List<EventID> eventIdList = new List<EventID>();
        /// <summary>
        /// Set by the calendar choice in AddEvent; Cancel makes it false, which skips all event
        /// writing.
        /// </summary>
        bool addContinue = true;
        /// <summary>
        /// Whole days between the first and last date of a range; the range loop writes span + 1
        /// events.
        /// </summary>
        private double span;

        public CalendarViewModel(ListView _listview)
        {
            // Kept so ExecuteLoadScheduleCommand can detach and reattach ItemsSource around a
            // refresh.
            this.MainListView = _listview;
            realm.GetRealmInstance();

            Activities = new ObservableCollection<SchoolCalendarModel>();
            LoadActivities = new Command(async (listview) => await RunSafe(ExecuteLoadScheduleCommand()));

            // The command parameter must be a string array of at least three entries: the date or
            // date range, the activity name, and the activity id that becomes rootId.
            AddEventCommand = new Command(async (param) => 
            {
                string[] parameter = param as string[];
                
                if (await CheckCalendarPermissions())
                {
                    bool answer = await PageDialog.ConfirmAsync("Add \"" + parameter[1] +
                                                             "\" event to Calendar?", "Add Event", "Add", "Cancel");
                    
                    if (answer)
                    {
                        await AddEvent(parameter);
                    }

                }
                else
                {
                   await PageDialog.AlertAsync("Access to calendar denied, Please Try Again", "Calendar access denied", "OK");
                }
            });

            // Loads the persisted records so ValidateEvent can recognise events saved in earlier
            // sessions.
            GetListOfSavedEvents();

        }

        Task<IList<Plugin.Calendars.Abstractions.Calendar>> calendars;
        List<Plugin.Calendars.Abstractions.Calendar> res;

        Xamarin.Forms.ListView MainListView;
        /// <summary>
        /// Appends realm activities to Activities without clearing it first, so entries already
        /// present stay next to the added ones.
        /// </summary>
        public void GetAllActivities()
        {
            if (realm.GetCalendarActivities() != null && realm.GetCalendarActivities().Any())
            {
                foreach (SchoolCalendarModel activityModel in realm.GetCalendarActivities())
                {
                    Activities.Add(activityModel);
                }
            }
        }

        /// <summary>
        /// Returns true only when calendar permission ends up Granted. If it is not granted yet, it
        /// may show the rationale alert, then requests the permission and takes the returned status
        /// when the result contains the calendar key. Any exception is reported to Crashes and
        /// yields false.
        /// </summary>
        async Task<bool> CheckCalendarPermissions()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Calendar);
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Calendar))
                    {
                        await PageDialog.AlertAsync("Allow calendar access in order to save this event", "Allow Calendar access", "OK");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Calendar);
                    //Best practice to always check that the key exists
                    if (results.ContainsKey(Permission.Calendar))
                        status = results[Permission.Calendar];
                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                   
                }

                return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return false;
        }
        /// <summary>
        /// Looks through Events for records whose calendar name matches one of newcalendars and
        /// fetches each one by external id. In single-day mode it stops at the first event still
        /// present and returns it, which AddEvent treats as already saved. In range mode it first
        /// reloads eventIdList, then tries to delete every event it finds; a successful delete
        /// resets the result to null, so null comes back unless the last matching lookup found an
        /// event that was not deleted.
        /// </summary>
        async Task<CalendarEvent> ValidateEvent(IList<Calendar> newcalendars, bool isRecurring = false)
        {
            CalendarEvent eventExisting = null;


            if (isRecurring)
            {
                GetListOfSavedEvents();
            }
            foreach (var Event in Events)
            {
                if (newcalendars.Any(cal => cal.Name == Event.calendar.Name))
                {
                    eventExisting = await CrossCalendars.Current.GetEventByIdAsync(Event.externalID);
                    
                    if (eventExisting != null)
                    {
                        if (!isRecurring)
                        {
                            break;
                        }
                        // A failed delete is reported and leaves eventExisting pointing at the
                        // found event.
                        bool deleted = false;
                        try
                        {
                            deleted = await CrossCalendars.Current.DeleteEventAsync(Event.calendar, eventExisting);
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                        }
                        finally
                        {
                            if (deleted)
                            {
                                eventExisting = null;
                            }
                        }

                        
                    }

                }
            }
            return eventExisting;
        }

        /// <summary>
        /// Reads the date text, the upper-cased name and the activity id from parameter, lets the
        /// user pick an editable calendar, and writes either one event or one event per day of a
        /// range. A '-' in the date text selects range mode. Every exception inside is reported to
        /// Crashes and ends the call.
        /// </summary>
        async Task AddEvent(string[] parameter)
        {
            try
            {

                string duration = parameter[0];
                string name = parameter[1].ToUpper();
                string id = parameter[2];

                // The calendar list is read synchronously through Result; res must be a List so
                // that a newly created School calendar can be added to it.
                calendars = CrossCalendars.Current.GetCalendarsAsync();
                res = calendars.Result as List<Plugin.Calendars.Abstractions.Calendar>;
                bool isRecurring = duration.Contains('-') ? true : false;

                // Events is fixed here, so records saved during this call are not in it.
                Events = eventIdList.Where(e => e.rootId == id).ToList();

                // Only calendars that allow editing are offered by name in the action sheet.
                Calendar[] canEdit = res.Where(c => c.CanEditEvents).ToArray();
                string[] names = new string[canEdit.Count()];

                for (int i = 0; i < canEdit.Count(); i++)
                {
                    names[i] = canEdit[i].Name;
                }

                acceptedCalendarList.Clear();

                string action;
                // When an editable calendar named School (in any case) already exists, it appears
                // among the names; otherwise "School" is offered as an extra option, and choosing
                // it creates that calendar.
                if (canEdit.Any(c => c.Name.ToLower() == "School".ToLower()))
                {
                    action = await PageDialog.ActionSheetAsync("Select a Calendar Account", "Cancel", null, null, names);
                }
                else
                {
                    action = await PageDialog.ActionSheetAsync("Select a Calendar Account", "Cancel", "School", null, names);
                }

                switch (action)
                {
                    case "Cancel":
                        addContinue = false;
                        break;
                    case "School":
                        // Looks up the School calendar case-insensitively among all calendars and
                        // creates it with a fixed colour when it is absent; any error here is
                        // swallowed and leaves acceptedCalendarList empty.
                        try
                        {
                            Calendar schoolCalendar = calendars.Result.FirstOrDefault(calObject => calObject.Name.ToLower()
                                                             == "School".ToLower());
                            if (schoolCalendar == null)
                            {
                                schoolCalendar = await CrossCalendars.Current.CreateCalendarAsync("School", "#FFDD00");
                                // The calendar task is fetched again so that the later
                                // ValidateEvent calls see the new calendar.
                                calendars = CrossCalendars.Current.GetCalendarsAsync();
                                res.Add(schoolCalendar);
                            }
                            
                            acceptedCalendarList.Add(schoolCalendar);
                            addContinue = true;
                        }
                        catch (Exception) { }
                        break;
                    default:
                        {
                            for (int i = 0; i < canEdit.Length; i++)
                            {
                                if ((canEdit[i].Name.Equals(action) && canEdit[i].CanEditEvents))
                                {
                                    acceptedCalendarList.Add(canEdit[i]);
                                    break;
                                }
                            }
                            // addContinue is set even when no editable calendar matched; a single
                            // day then shows "No calendar found", and a range throws on First()
                            // into the outer catch.
                            addContinue = true;

                        }
                        break;

                }

                if (addContinue)
                {
                    CalendarEvent calendarEvent;
                    Calendar androidCalendar;
                    if (isRecurring)
                    {
                        // Range mode gives both ends of the text 7:00 AM so their difference is
                        // whole days, while each event ends at 9:00 PM of its own day. Example:
                        // ends two days apart give span 2, and the loop writes three events, for
                        // day 0 to day 2, each from 7:00 AM to 9:00 PM.
                        var daySpan = duration.Split('-');

                        DateTime StartDay = Convert.ToDateTime(daySpan[0] + " 7:00 AM");
                        DateTime EndDay = Convert.ToDateTime(daySpan[1] + " 7:00 AM");
                        DateTime EndTime = Convert.ToDateTime(daySpan[0] + " 9:00 PM");
                        span = Math.Floor((EndDay - StartDay).TotalDays);
                        bool notified = false;
                        for (int i = 0; i <= span; i++)
                        {
                            
                            calendarEvent = new CalendarEvent
                            {
                                Name = name,
                                Start = StartDay.AddDays(i),
                                End = EndTime.AddDays(i),
                                Reminders = new List<CalendarEventReminder>
                                {
                                   new CalendarEventReminder()
                                }
                            };



                            // In range mode ValidateEvent deletes this activity's previously saved
                            // events that still exist, so a non-null result means one of them
                            // could not be removed.
                            if (await ValidateEvent(calendars.Result, isRecurring) == null)
                            {
                                if (acceptedCalendarList != null)
                                {
                                    // The loading indicator is shown once for the whole range and
                                    // hidden after the last day is saved, or after the loop.
                                    if(!notified)
                                    {
                                        UserDialogs.Instance.ShowLoading("Saving ...");
                                        notified = true;
                                    }
                                    androidCalendar = acceptedCalendarList.First();
                                    
                                    // A failed day is reported to Crashes and the loop moves on to
                                    // the next day; the success alert appears only if the last day
                                    // saves.
                                    try
                                    {
                                        await CrossCalendars.Current.AddOrUpdateEventAsync(androidCalendar, calendarEvent);
                                        // The event's ExternalID after AddOrUpdateEventAsync is
                                        // stored with the activity id so that later calls can find
                                        // the event.
                                        await SaveEventID(androidCalendar, calendarEvent.ExternalID, id);

                                        // i equals span only on the last day of the range.
                                        if (i == span)
                                        {
                                            UserDialogs.Instance.HideLoading();
                                            PageDialog.Alert("Event saved to calendar", "Event Saved", "Ok");
                                            GetListOfSavedEvents();
                                        }
                                    }
                                    catch (Exception ex){
                                        Crashes.TrackError(ex);
                                    }

                                }
                            }
                            else
                            {
                                 // notified is shared with the loading flag, so this alert appears
                                 // only when no earlier day of the range has shown the loader or
                                 // this alert.
                                 if(!notified)
                                        {
                                 PageDialog.Alert("This event is already saved", "Event already saved", "Ok");
                                            notified = true;
                                        }
                            }
                        }
                        // Hides the indicator when the last day failed or was already saved.
                        UserDialogs.Instance.HideLoading();

                    }
                    else
                    {
                        // Single-day mode: the whole date text is daySpan[0], and the event runs
                        // from 7:00 AM to 9:00 PM on that day.
                        var daySpan = duration.Split('-');

                        DateTime StartDay = Convert.ToDateTime(daySpan[0] + " 7:00 AM");
                        DateTime EndTime = Convert.ToDateTime(daySpan[0] + " 9:00 PM");

                        calendarEvent = new CalendarEvent
                        {
                            Name = name,
                            Start = StartDay,
                            End = EndTime,
                            Reminders = new List<CalendarEventReminder>
                            {
                                new CalendarEventReminder()
                            }
                        };

                        // Outside range mode ValidateEvent deletes nothing; a non-null result
                        // means an event saved for this activity in a known calendar still exists.
                        if (await ValidateEvent(calendars.Result) == null)
                        {
                            if (acceptedCalendarList.Any())
                            {
                                
                                androidCalendar = acceptedCalendarList.First();


                                // RunSafe shows "Saving..." while the event is added; the alert
                                // and SaveEventID follow, and then eventIdList is reloaded from
                                // storage.
                                await RunSafe(CrossCalendars.Current.AddOrUpdateEventAsync(androidCalendar, calendarEvent), true, "Saving...");
                                PageDialog.Alert("Activity saved to " + androidCalendar.Name + " calendar", "Activity Saved", "Ok");
                                await SaveEventID(androidCalendar, calendarEvent.ExternalID, id);
                                GetListOfSavedEvents();
                            }
                            else
                            {
                                PageDialog.Alert("No calendar found", "Activity Not Saved!", "Ok");
                            }


                        }
                        else
                        {
                            PageDialog.Alert("This activity is already saved", "Activity already saved", "Ok");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Requests the academic calendar with protected action and beta parameters and records the
        /// current time as "CalendarLastUpdate" whether or not data arrived. Only on a non-empty
        /// result does it stamp each item with that time, add it to realm and rebuild Activities
        /// from realm. ItemsSource is detached during the rebuild and reattached afterwards.
        /// </summary>
        async Task ExecuteLoadScheduleCommand()
        {

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
            {"do_action", DALSALIA.Utils.TextUtils.ProtectString("get_academic_calendar")},
            {"is_beta", DALSALIA.Utils.TextUtils.ProtectString(Constants.Endpoint.isBeta)}

            };


            IEnumerable<SchoolCalendarModel> details = await this.apiManager.Action<SchoolCalendarModel>(dictParams);

            string now = DateTime.Now.ToString();

            Xamarin.Essentials.Preferences.Set("CalendarLastUpdate", now);
            if (details != null && details.Any())
            {
                MainListView.ItemsSource = null;
                foreach (var schedule in details)
                {
                    schedule.LastUpdated = now;
                    await realm.Add(schedule);
                }

                var update = realm.GetCalendarActivities();
                Activities.Clear();
                foreach (var item in update)
                {
                    Activities.Add(item);
                }
                MainListView.ItemsSource = Activities;
            }
        }

        /// <summary>
        /// Finds the activity by id in Activities, where First() throws if none matches, and passes
        /// it with externalId to realm.Update.
        /// </summary>
        void UpdateCalendarObject(string externalId, string id)
        {
            var activityObject = Activities.First(a => a.id == id);
            realm.Update(activityObject, false, Mode.Normal, externalId);



        }
        /// <summary>
        /// Appends a record that links the activity id, the calendar event id and the calendar,
        /// then serialises the whole list to the "Saved Event" property and saves properties so the
        /// records survive restarts.
        /// </summary>
        async Task SaveEventID(Calendar calendar, string externalID, string id)
        {

            eventIdList.Add(new EventID
            {
                rootId = id,
                externalID = externalID,
                calendar = calendar
            }
           );
            Xamarin.Forms.Application.Current.Properties["Saved Event"] = JsonConvert.SerializeObject(eventIdList);

            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Replaces eventIdList with the stored JSON list. When the key is absent the current list
        /// is left as it is, and a null deserialisation leaves it empty.
        /// </summary>
        void GetListOfSavedEvents()
        {
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("Saved Event"))
            {
                eventIdList.Clear();
                var convertedEvents = JsonConvert.DeserializeObject<List<EventID>>(Xamarin.Forms.Application.Current.Properties["Saved Event"].ToString());
                if (convertedEvents != null)
                {
                    foreach (var item in convertedEvents)
                    {
                        eventIdList.Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Persisted link between an activity (rootId), the calendar it was saved to and that
    /// calendar's own event id, serialised with Newtonsoft.Json as part of eventIdList.
    /// </summary>
    class EventID
    {
        public string rootId;
        public Calendar calendar;
        public string externalID;
    }
}
