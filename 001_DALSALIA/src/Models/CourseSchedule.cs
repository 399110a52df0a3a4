/*
 * Stores one class meeting from a student's timetable as a Realm object and maps it from JSON keys
 * such as sec_code, day_code and start_time. Each stored property reads and writes the realm when
 * the instance is managed, and its private backing field otherwise. Only the unmanaged path raises
 * a change notification. When an unmanaged instance is added to a realm, the nested RealmHelper
 * copies the backing fields into realm storage and links the related StudentModel. Read-only
 * properties near the end turn the stored time and day strings into values for display.
 */
using Realms;
using System;
using DALSALIA.Utils;
using Realms.Weaving;
using System.Reflection;
using Newtonsoft.Json;

namespace DALSALIA.Models
{
    /// <summary>
    /// WovenAttribute names RealmHelper as the type Realm uses to build instances of this class and
    /// to copy unmanaged values into a realm.
    /// </summary>
    [Realms.WovenAttribute(typeof(RealmHelper))]
    [Preserve(AllMembers = true)]
    public class CourseSchedule : global::Realms.RealmObject, global::System.Reflection.IReflectableType
    {
        /// <summary>
        /// These fields hold values only while the object is unmanaged. After it joins a realm the
        /// setters write through SetStringValue instead, so the fields keep their pre-add values
        /// and no longer track what is stored.
        /// </summary>
        private string key;
        private string _student;
        private string _code;
        private string _id;
        private string _description;
        private string _section;
        private string _roomId;
        private string _dayCode;
        private string _startTime;
        private string _endTime;
        private string _color;
        private string _lastUpdated;
        private StudentModel _studentModel;

        /// <summary>
        /// Key is the primary key. Its managed setter calls SetStringValueUnique rather than
        /// SetStringValue, so a new value is checked against the keys already in the realm.
        /// </summary>
        [global::Realms.PrimaryKeyAttribute]
        [global::Realms.PreserveAttribute]
        [global::Realms.WovenProperty()]
        public string Key
        {
            get
            {
                // A managed instance reads the stored value by property name, which nameof keeps
                // in step with the schema. An unmanaged one returns the field, which is null until
                // it is set.
                if (IsManaged)
                    return GetStringValue(nameof(Key));
                return key;
            }

            set
            {
                if (IsManaged)
                    SetStringValueUnique(nameof(Key), value);
                else
                {
                    // Only the unmanaged branch raises PropertyChanged here; a managed write skips
                    // this call.
                    key = value;
                    RaisePropertyChanged(nameof(Key));
                }
            }
        }

        /// <summary>
        /// JsonProperty binds the JSON key student_number to this property, while the realm stores
        /// it under the property name student.
        /// </summary>
        [JsonProperty(PropertyName = "student_number")]
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        public string student
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(student));
                return _student;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(student), value);
                else
                {
                    _student = value;
                    RaisePropertyChanged(nameof(student));
                }
            }
        }

        [JsonProperty(PropertyName = "sec_code")]
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        public string code
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(code));
                return _code;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(code), value);
                else
                {
                    _code = value;
                    RaisePropertyChanged(nameof(code));
                }
            }
        }

        [JsonProperty(PropertyName = "subject_id")]
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        public string id
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(id));
                return _id;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(id), value);
                else
                {
                    _id = value;
                    RaisePropertyChanged(nameof(id));
                }
            }
        }

        [JsonProperty(PropertyName = "description")]
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        public string description
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(description));
                return _description;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(description), value);
                else
                {
                    _description = value;
                    RaisePropertyChanged(nameof(description));
                }
            }
        }

        [JsonProperty(PropertyName = "section")]
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        public string section
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(section));
                return _section;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(section), value);
                else
                {
                    _section = value;
                    RaisePropertyChanged(nameof(section));
                }
            }
        }

        [JsonProperty(PropertyName = "room")]
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        public string roomId
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(roomId));
                return _roomId;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(roomId), value);
                else
                {
                    _roomId = value;
                    RaisePropertyChanged(nameof(roomId));
                }
            }
        }

        [JsonProperty(PropertyName = "day_code")]
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        public string dayCode
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(dayCode));
                return _dayCode;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(dayCode), value);
                else
                {
                    _dayCode = value;
                    RaisePropertyChanged(nameof(dayCode));
                }
            }
        }

        [JsonProperty(PropertyName = "start_time")]
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        public string startTime
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(startTime));
                return _startTime;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(startTime), value);
                else
                {
                    _startTime = value;
                    RaisePropertyChanged(nameof(startTime));
                }
            }
        }

        [JsonProperty(PropertyName = "end_time")]
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        public string endTime
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(endTime));
                return _endTime;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(endTime), value);
                else
                {
                    _endTime = value;
                    RaisePropertyChanged(nameof(endTime));
                }
            }
        }

        /// <summary>
        /// color has no JsonProperty, so Json.NET binds it by its own property name; it is still
        /// stored like the other strings.
        /// </summary>
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        public string color
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(color));
                return _color;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(color), value);
                else
                {
                    _color = value;
                    RaisePropertyChanged(nameof(color));
                }
            }
        }

        /// <summary>
        /// LastUpdated has no JSON mapping either and is kept as plain text, not as a date.
        /// </summary>
        [global::Realms.PreserveAttribute]
        [global::Realms.WovenProperty()]
        public string LastUpdated
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(LastUpdated));
                return _lastUpdated;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(LastUpdated), value);
                else
                {
                    _lastUpdated = value;
                    RaisePropertyChanged(nameof(LastUpdated));
                }
            }
        }

        /// <summary>
        /// StartTime is not a woven property and is computed on every read by parsing startTime
        /// with the 12-hour pattern hh:mm tt, for example "01:15 PM" for 13:15.
        /// </summary>
        public DateTime StartTime {
            get {
                return Utils.TextUtils.StringToDate("hh:mm tt", startTime);
            }
        }

        public DateTime EndTime {
            get {
                return Utils.TextUtils.StringToDate("hh:mm tt", endTime);
            }
        }

        /// <summary>
        /// Duration joins the raw strings, so "09:30 AM" and "11:00 AM" give "09:30 AM - 11:00 AM".
        /// A null side concatenates as empty, giving " - 11:00 AM".
        /// </summary>
        public string Duration {
            get {
                return startTime + " - " + endTime;
            }
        }

        /// <summary>
        /// NDuration spreads the same two times over three lines, with " to " on the middle line,
        /// for labels that wrap.
        /// </summary>
        public string NDuration {
            get {
                return startTime + "\n to \n" + endTime;
            }
        }

        /// <summary>
        /// Section_RoomId returns roomId alone; section is not part of the result.
        /// </summary>
        public string Section_RoomId {
            get {
                return roomId;
            }
        }

        /// <summary>
        /// DayCode with a capital D is the display form: it passes the stored dayCode through
        /// TextUtils.GetDayName and leaves the stored value unchanged.
        /// </summary>
        public string DayCode {
            get {
                return TextUtils.GetDayName (dayCode);
            }
        }

        /// <summary>
        /// Student is a link to another Realm object. The managed getter resolves it through
        /// GetObjectValue rather than a string column.
        /// </summary>
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        public DALSALIA.Models.StudentModel Student
        {
            get
            {
                if (IsManaged)
                    return GetObjectValue<DALSALIA.Models.StudentModel>(nameof(Student));
                return _studentModel;
            }

            set
            {
                if (IsManaged)
                    SetObjectValue(nameof(Student), value);
                else
                {
                    _studentModel = value;
                    RaisePropertyChanged(nameof(Student));
                }
            }
        }

        /// <summary>
        /// Realm needs a parameterless constructor to create instances. Preserve stops the linker
        /// from stripping it, since nothing in this class calls it directly.
        /// </summary>
        [global::Realms.PreserveAttribute]
        public CourseSchedule()
        {
        }

        /// <summary>
        /// Implements IReflectableType by returning Realm's type information for CourseSchedule.
        /// </summary>
        public TypeInfo GetTypeInfo() => global::Realms.TypeInfoHelper.GetInfo<CourseSchedule>();

        /// <summary>
        /// Realm calls CreateInstance to make new objects and CopyToRealm while adding an unmanaged
        /// instance. By then IsManaged is true, so every property assignment in CopyToRealm writes
        /// into the realm, while the fields it reads still hold the unmanaged values.
        /// </summary>
        private class RealmHelper : global::Realms.Weaving.IRealmObjectHelper
        {
            public RealmObject CreateInstance()
            {
                return new DALSALIA.Models.CourseSchedule();
            }

            [global::Realms.PreserveAttribute]
            public void CopyToRealm(global::Realms.RealmObject instance, bool update, bool skipDefaults)
            {
                var typedInstance = (DALSALIA.Models.CourseSchedule)instance;
                // With skipDefaults true, null fields are skipped and the stored value stays as it
                // is; with it false, every field is written, nulls included. For example, with
                // skipDefaults true and _color null, the stored color is not overwritten.
                if (!skipDefaults || typedInstance._student != null)
                    typedInstance.student = typedInstance._student;
                if (!skipDefaults || typedInstance._code != null)
                    typedInstance.code = typedInstance._code;
                if (!skipDefaults || typedInstance._id != null)
                    typedInstance.id = typedInstance._id;
                if (!skipDefaults || typedInstance._description != null)
                    typedInstance.description = typedInstance._description;
                if (!skipDefaults || typedInstance._section != null)
                    typedInstance.section = typedInstance._section;
                if (!skipDefaults || typedInstance._roomId != null)
                    typedInstance.roomId = typedInstance._roomId;
                if (!skipDefaults || typedInstance._dayCode != null)
                    typedInstance.dayCode = typedInstance._dayCode;
                if (!skipDefaults || typedInstance._startTime != null)
                    typedInstance.startTime = typedInstance._startTime;
                if (!skipDefaults || typedInstance._endTime != null)
                    typedInstance.endTime = typedInstance._endTime;
                if (!skipDefaults || typedInstance._color != null)
                    typedInstance.color = typedInstance._color;
                if (!skipDefaults || typedInstance._lastUpdated != null)
                    typedInstance.LastUpdated = typedInstance._lastUpdated;
                // The related student is added before the link is set, so the link points to an
                // object in the same realm. The update flag is passed through so an existing
                // student with the same key is updated. The link is then assigned whether or not
                // _studentModel is null, and skipDefaults does not affect it.
                if (typedInstance._studentModel != null)
                    typedInstance.Realm.Add(typedInstance._studentModel, update: update);
                typedInstance.Student = typedInstance._studentModel;
            }

            /// <summary>
            /// Supplies Key as the primary key and always returns true, even when Key is null.
            /// CopyToRealm never assigns Key, so this is the path by which Key reaches the realm.
            /// </summary>
            [global::Realms.PreserveAttribute]
            public bool TryGetPrimaryKeyValue(global::Realms.RealmObject instance, out object value)
            {
                var typedInstance = (DALSALIA.Models.CourseSchedule)instance;
                value = typedInstance.Key;
                return true;
            }

            [global::Realms.PreserveAttribute]
            public RealmHelper()
            {
            }
        }
    }
}
