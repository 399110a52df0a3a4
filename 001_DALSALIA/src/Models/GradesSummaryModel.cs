/*
 * Stores one term's grade summary as a Realm object: the school-year pair, semester, unit counts,
 * average and a link to the student. Properties switch between realm storage when managed and
 * private backing fields when not, raising a change notification only in the unmanaged case. JSON
 * keys map onto the string properties. When an unmanaged instance is added, the nested RealmHelper
 * first adds and links the student, then copies each string field into the realm. Every
 * numeric-looking value, such as units and average, is kept as text.
 */
using Newtonsoft.Json;
using Realms;
using Realms.Weaving;
using System.Reflection;

namespace DALSALIA.Models
{
    /// <summary>
    /// Points Realm at RealmHelper for creating instances and copying unmanaged values into a
    /// realm.
    /// </summary>
    [Realms.WovenAttribute(typeof(RealmHelper))]
    [Preserve(AllMembers = true)]
    public class GradesSummaryModel : global::Realms.RealmObject, global::System.Reflection.IReflectableType
    {
        /// <summary>
        /// Key is the primary key. It has no JsonProperty, so deserialized summaries carry a Key
        /// only if the JSON has a matching name or the caller sets one.
        /// </summary>
        [global::Realms.PrimaryKeyAttribute]
        [global::Realms.PreserveAttribute]
        [global::Realms.WovenProperty()]
        public string Key
        {
            get
            {
                // A managed instance reads the stored value by property name; an unmanaged one
                // returns the key field declared below the property.
                if (IsManaged)
                    return GetStringValue(nameof(Key));
                return key;
            }

            set
            {
                // SetStringValueUnique has the realm check the new key against the keys already
                // stored.
                if (IsManaged)
                    SetStringValueUnique(nameof(Key), value);
                else
                {
                    key = value;
                    RaisePropertyChanged(nameof(Key));
                }
            }
        }

        private string key;

        /// <summary>
        /// Student links to a StudentModel object. It has no JSON mapping and is resolved through
        /// GetObjectValue when managed.
        /// </summary>
        [global::Realms.PreserveAttribute]
        [global::Realms.WovenProperty()]
        public DALSALIA.Models.StudentModel Student
        {
            get
            {
                if (IsManaged)
                    return GetObjectValue<DALSALIA.Models.StudentModel>(nameof(Student));
                return student;
            }

            set
            {
                if (IsManaged)
                    SetObjectValue(nameof(Student), value);
                else
                {
                    student = value;
                    RaisePropertyChanged(nameof(Student));
                }
            }
        }

        /// <summary>
        /// These fields hold values only while the object is unmanaged. Once it is managed, the
        /// setters write to the realm and the fields keep their earlier values.
        /// </summary>
        private StudentModel student;
        private string sy1;
        private string sy2;
        private string sem;
        private string unitsEnrolled;
        private string unitsEarned;
        private string unitsFailed;
        private string unitsDropped;
        private string noFinaExam;
        private string udrp;
        private string average;
        private string lastUpdated;

        /// <summary>
        /// Sy1 and Sy2 store the two school-year strings exactly as they arrive under the keys sy1
        /// and sy2.
        /// </summary>
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        [JsonProperty(PropertyName = "sy1")]
        public string Sy1
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(Sy1));
                return sy1;
            }

            set
            {
                // A managed write goes to the realm and skips RaisePropertyChanged.
                if (IsManaged)
                    SetStringValue(nameof(Sy1), value);
                else
                {
                    sy1 = value;
                    RaisePropertyChanged(nameof(Sy1));
                }
            }
        }

        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        [JsonProperty(PropertyName = "sy2")]
        public string Sy2
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(Sy2));
                return sy2;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(Sy2), value);
                else
                {
                    sy2 = value;
                    RaisePropertyChanged(nameof(Sy2));
                }
            }
        }

        /// <summary>
        /// Sem keeps the semester label as text; nothing here checks its range or format.
        /// </summary>
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        [JsonProperty(PropertyName = "sem")]
        public string Sem {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(Sem));
                return sem;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(Sem), value);
                else
                {
                    sem = value;
                    RaisePropertyChanged(nameof(Sem));
                }
            }
        }

        /// <summary>
        /// Unit counts are strings, so "21" and "21.0" are stored as different values and are never
        /// summed here.
        /// </summary>
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        [JsonProperty(PropertyName = "units_enrolled")]
        public string UnitsEnrolled
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(UnitsEnrolled));
                return unitsEnrolled;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(UnitsEnrolled), value);
                else
                {
                    unitsEnrolled = value;
                    RaisePropertyChanged(nameof(UnitsEnrolled));
                }
            }
        }

        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        [JsonProperty(PropertyName = "units_earned")]
        public string UnitsEarned
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(UnitsEarned));
                return unitsEarned;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(UnitsEarned), value);
                else
                {
                    unitsEarned = value;
                    RaisePropertyChanged(nameof(UnitsEarned));
                }
            }
        }

        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        [JsonProperty(PropertyName = "units_failed")]
        public string UnitsFailed
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(UnitsFailed));
                return unitsFailed;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(UnitsFailed), value);
                else
                {
                    unitsFailed = value;
                    RaisePropertyChanged(nameof(UnitsFailed));
                }
            }
        }

        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        [JsonProperty(PropertyName = "units_dropped")]
        public string UnitsDropped
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(UnitsDropped));
                return unitsDropped;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(UnitsDropped), value);
                else
                {
                    unitsDropped = value;
                    RaisePropertyChanged(nameof(UnitsDropped));
                }
            }
        }

        /// <summary>
        /// The JSON key is spelled noFinaExam, and the property and realm name follow that
        /// spelling, so a change to either side breaks the mapping.
        /// </summary>
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        [JsonProperty(PropertyName = "noFinaExam")]
        public string NoFinaExam
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(NoFinaExam));
                return noFinaExam;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(NoFinaExam), value);
                else
                {
                    noFinaExam = value;
                    RaisePropertyChanged(nameof(NoFinaExam));
                }
            }
        }

        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        [JsonProperty(PropertyName = "udrp")]
        public string Udrp
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(Udrp));
                return udrp;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(Udrp), value);
                else
                {
                    udrp = value;
                    RaisePropertyChanged(nameof(Udrp));
                }
            }
        }

        /// <summary>
        /// Average is stored as received, without parsing or rounding.
        /// </summary>
        [Realms.PreserveAttribute]
        [Realms.WovenProperty()]
        [JsonProperty(PropertyName = "average")]
        public string Average {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(Average));
                return average;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(Average), value);
                else
                {
                    average = value;
                    RaisePropertyChanged(nameof(Average));
                }
            }
        }

        /// <summary>
        /// LastUpdated has no JsonProperty and is stored as plain text, not as a date.
        /// </summary>
        [global::Realms.PreserveAttribute]
        [global::Realms.WovenProperty()]
        public string LastUpdated
        {
            get
            {
                if (IsManaged)
                    return GetStringValue(nameof(LastUpdated));
                return lastUpdated;
            }

            set
            {
                if (IsManaged)
                    SetStringValue(nameof(LastUpdated), value);
                else
                {
                    lastUpdated = value;
                    RaisePropertyChanged(nameof(LastUpdated));
                }
            }
        }

        /// <summary>
        /// Parameterless constructor kept by Preserve so Realm can create instances; nothing in
        /// this class calls it directly.
        /// </summary>
        [global::Realms.PreserveAttribute]
        public GradesSummaryModel()
        {
        }

        /// <summary>
        /// Returns Realm's type information for GradesSummaryModel to satisfy IReflectableType.
        /// </summary>
        public TypeInfo GetTypeInfo() => global::Realms.TypeInfoHelper.GetInfo<GradesSummaryModel>();

        /// <summary>
        /// Realm calls CopyToRealm while adding an unmanaged instance. By then IsManaged is true,
        /// so each assignment below writes into the realm, while the fields it reads still hold the
        /// unmanaged values.
        /// </summary>
        private class RealmHelper : global::Realms.Weaving.IRealmObjectHelper
        {
            public RealmObject CreateInstance()
            {
                return new DALSALIA.Models.GradesSummaryModel();
            }

            [global::Realms.PreserveAttribute]
            public void CopyToRealm(global::Realms.RealmObject instance, bool update, bool skipDefaults)
            {
                var typedInstance = (DALSALIA.Models.GradesSummaryModel)instance;
                // The student is added to the realm before being linked, with the update flag
                // passed through. The link is then assigned even when student is null, and
                // skipDefaults does not affect it.
                if (typedInstance.student != null)
                    typedInstance.Realm.Add(typedInstance.student, update: update);
                typedInstance.Student = typedInstance.student;
                // With skipDefaults true, null fields are skipped so stored values stay; with it
                // false, every field is written, nulls included. For example, when skipDefaults is
                // true and average is null, the stored Average is not overwritten.
                if (!skipDefaults || typedInstance.sy1 != null)
                    typedInstance.Sy1 = typedInstance.sy1;
                if (!skipDefaults || typedInstance.sy2 != null)
                    typedInstance.Sy2 = typedInstance.sy2;
                if (!skipDefaults || typedInstance.sem != null)
                    typedInstance.Sem = typedInstance.sem;
                if (!skipDefaults || typedInstance.unitsEnrolled != null)
                    typedInstance.UnitsEnrolled = typedInstance.unitsEnrolled;
                if (!skipDefaults || typedInstance.unitsEarned != null)
                    typedInstance.UnitsEarned = typedInstance.unitsEarned;
                if (!skipDefaults || typedInstance.unitsFailed != null)
                    typedInstance.UnitsFailed = typedInstance.unitsFailed;
                if (!skipDefaults || typedInstance.unitsDropped != null)
                    typedInstance.UnitsDropped = typedInstance.unitsDropped;
                if (!skipDefaults || typedInstance.noFinaExam != null)
                    typedInstance.NoFinaExam = typedInstance.noFinaExam;
                if (!skipDefaults || typedInstance.udrp != null)
                    typedInstance.Udrp = typedInstance.udrp;
                if (!skipDefaults || typedInstance.average != null)
                    typedInstance.Average = typedInstance.average;
                if (!skipDefaults || typedInstance.lastUpdated != null)
                    typedInstance.LastUpdated = typedInstance.lastUpdated;
            }

            /// <summary>
            /// Supplies Key as the primary key and always returns true, even for a null Key.
            /// CopyToRealm never assigns Key, so it reaches the realm only through this method.
            /// </summary>
            [global::Realms.PreserveAttribute]
            public bool TryGetPrimaryKeyValue(global::Realms.RealmObject instance, out object value)
            {
                var typedInstance = (DALSALIA.Models.GradesSummaryModel)instance;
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
