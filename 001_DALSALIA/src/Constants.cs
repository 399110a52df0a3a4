/*
 * Gathers the app's fixed strings and numbers into one class with nested static classes grouped by
 * role: server JSON keys, local field names, request parameters and action names, embedded
 * resource paths, user messages and loading texts. Most members are const, so their values are
 * compiled into each caller, and a caller in another assembly keeps the old value until it is
 * rebuilt. The static fields DayName, PASS, ROOT_URL and isBeta are read at runtime instead, and
 * all but DayName are plain assignable fields. GetHost is the only method; it reads a saved
 * preference on each call, while DayName reads the clock once. Several groups reuse the same
 * string, so a key's value alone does not say which group it came from.
 */
using System;
using Xamarin.Essentials;

namespace DALSALIA
{
    public class Constants
    {
        /// <summary>
        /// A custom .NET format with a four-digit year, two-digit month, day, 24-hour hour, minutes
        /// and seconds, largest unit first and fixed width, so formatted strings sort in time order
        /// as plain text; the case matters, since MM is month and mm is minutes, and HH is 24-hour
        /// while hh would be 12-hour.
        /// </summary>
        public const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";
        public const string DEVELOPER_KEY = "YOUR_GOOGLE_API_KEY";
        public const string APP_CENTER_ANDROID_KEY = "YOUR_APP_CENTER_ANDROID_KEY";
        public const string APP_CENTER_iOS_KEY = "YOUR_APP_CENTER_IOS_KEY";
        public const string SYNCFUSION_KEY = "YOUR_SYNCFUSION_LICENSE_KEY";
        /// <summary>
        /// MMM gives the abbreviated month name of the current culture, so unlike DATE_FORMAT the
        /// output text does not sort in time order and its wording changes with the device
        /// language.
        /// </summary>
        public const string CALENDAR_DATE = "MMM dd, yyyy";
        /// <summary>
        /// Five distinct point-grade values held as doubles; 3.00 through 7.00 are whole numbers
        /// that a double stores exactly, so an equality test matches when a grade parses to exactly
        /// one of them, and each status name gets its own value one apart from the next.
        /// </summary>
        public const double LOWEST_PASSING_PG = 3.00;
        public const double INC_PG = 4.00;
        public const double FAILED_PG = 5.00;
        public const double OFF_DROPPED_PG = 6.00;
        public const double UNOFF_DROPPED_PG = 7.00;
        public const string RAWTOTAL = "RAW/TOTAL";
        /// <summary>
        /// Preferences.Get returns its second argument when no HOST entry is saved, so before a
        /// host is stored the host part of the address is the literal text none. The preference is
        /// read on every call, so a host saved later takes effect on the next call without a
        /// restart. The result always starts with the https scheme and ends with a slash after the
        /// fixed path.
        /// </summary>
        public static string GetHost()
        {
            return "https://"+Xamarin.Essentials.Preferences.Get("HOST", "none")+"/portal/student/new/public/";
        }

        /// <summary>
        /// Set once during type initialization from the clock and the current culture's full
        /// weekday name, so it keeps that day's name if the app stays open past midnight and does
        /// not follow a later culture change.
        /// </summary>
        public static string DayName = DateTime.Now.ToString("dddd");


        /// <summary>
        /// Keys as they appear in server JSON, grouped by record type through the name prefix.
        /// Identical values recur across groups, such as sec_code under the course, grade, grade
        /// detail, open section and pre-registered prefixes, and description in several of them, so
        /// a change to one constant leaves the others untouched even where they now match.
        /// </summary>
        public static class JsonField
        {
            public const string STUDENT = "student";
            public const string STUDENT_CAMPUS = "campus";
            public const string STUDENT_ID = "student_number";
            public const string STUDENT_USERNAME = "user_id";
            public const string STUDENT_LAST_NAME = "last_name";
            public const string STUDENT_FIRST_NAME = "first_name";
            public const string STUDENT_MIDDLE_NAME = "middle_name";
            public const string STUDENT_PROGRAM_ID = "program_id";
            public const string STUDENT_CURRICULUM_YEAR = "curr_year";
            public const string STUDENT_YEAR_LEVEL = "year_level";
            public const string STUDENT_GENDER = "gender";
            public const string STUDENT_FACEBOOK_ID = "fb_id";
            public const string STUDENT_PHOTO = "photo";
            public const string STUDENT_REGISTERED = "is_registered";
            public const string STUDENT_ENROLLED = "is_enrolled";
            /// <summary>
            /// The student record reads the school year under current_sy1, while balance and grade
            /// records use plain sy1, so the same kind of field has a different key depending on
            /// the record.
            /// </summary>
            public const string STUDENT_CURRENT_SCHOOL_YEAR = "current_sy1";
            public const string STUDENT_CURRENT_SEMESTER = "current_sem";
            public const string STUDENT_ENROLLMENT_STATUS = "enrollment_status";
            public const string STUDENT_TEMP_PASSWORD = "temp_password";
            public const string AVAILABLE_MENU = "menu";
            public const string ENCODING_ON_GOING = "encoding";
            /// <summary>
            /// The value shares no stem with the constant's name; a lookup through ENCOD reads the
            /// locked_until key.
            /// </summary>
            public const string ENCOD = "locked_until";
            /// <summary>
            /// ASSESSMENT_AMOUNT and BALANCE_AMOUNT both hold amount, so assessment and balance
            /// records read their amount under the same key.
            /// </summary>
            public const string ASSESSMENT_DESCRIPTION = "account";
            public const string ASSESSMENT_AMOUNT = "amount";
            public const string ASSESSMENT_INDICATOR = "indicator";

            public const string CALENDAR_ACTIVITY_NAME = "activity";
            public const string CALENDAR_ACTIVITY_ID = "activity_id";
            public const string CALENDAR_ACTIVITY_CODE = "activity_code";
            public const string CALENDAR_ACTIVITY_START = "sched_from";
            public const string CALENDAR_ACTIVITY_END = "sched_to";

            /// <summary>
            /// A course record carries both a section code and a subject id; COURSE_CODE reads the
            /// section code, not the subject.
            /// </summary>
            public const string COURSE_CODE = "sec_code";
            public const string COURSE_ID = "subject_id";
            public const string COURSE_DESCRIPTION = "description";
            public const string COURSE_SECTION = "section";
            public const string COURSE_ROOM_ID = "room";
            public const string COURSE_DAY_CODE = "day_code";
            public const string COURSE_START_TIME = "start_time";
            public const string COURSE_END_TIME = "end_time";

            public const string BALANCE_OR_NO = "orno";
            public const string BALANCE_DATE = "date";
            public const string BALANCE_DESCRIPTION = "description";
            public const string BALANCE_AMOUNT = "amount";
            public const string BALANCE_PAID = "amount_paid";
            public const string BALANCE_REF = "refno";
            public const string BALANCE_SEM = "sem";
            public const string BALANCE_YEAR = "sy1";
            public const string BALANCE_INDICATOR = "acct_indicator";
            public const string BALANCE_TYPE = "type";
            public const string BALANCE_ADJUSTMENT_REASON = "adjustment_reason";
            public const string BALANCE_CODE = "acct_code_ctr";


            /// <summary>
            /// The grade group reuses sec_code and subject_id from the course group, and the
            /// school-year span is split into sy1 and sy2.
            /// </summary>
            public const string GRADE_SECTION_CODE = "sec_code";
            public const string GRADE_DESCRIPTION = "descriptive_title";
            public const string GRADE_PRELIM_GRADE = "prelim";
            public const string GRADE_MIDTERM_GRADE = "midterm";
            /// <summary>
            /// GRADE_FINAL_GRADE reads finals, while the point grade below reads final_grade; the
            /// two names are easy to swap, and their values are not the ones their names suggest.
            /// </summary>
            public const string GRADE_FINAL_GRADE = "finals";
            public const string GRADE_POINT_GRADE = "final_grade";
            public const string GRADE_REMOVAL_GRADE = "removal_grade";
            public const string GRADE_LECTURE_UNITS = "lec_units";
            public const string GRADE_LABORATORY_UNITS = "lab_units";
            public const string GRADE_SEMESTER = "sem";
            public const string GRADE_CREDITED = "credited";
            public const string GRADE_SUBJECT_ID = "subject_id";
            public const string GRADE_SCHOOL_YEAR_FROM = "sy1";
            public const string GRADE_SCHOOL_YEAR_TO = "sy2";
            public const string GRADE_ZERO_BASE = "zero_base";

            /// <summary>
            /// The same counter key appears under PRE_REGISTERED_COURSE_COUNTER, so grade and
            /// pre-registered records share it.
            /// </summary>
            public const string GRADE_COUNTER = "counter";

            public const string GRADE_DETAIL_SECTION_CODE = "sec_code";
            public const string GRADE_DETAIL_TERM_ID = "term";
            /// <summary>
            /// The names cross over: GRADE_DETAIL_HEADER_ID reads gh_component_indicator and
            /// GRADE_DETAIL_COMPONENT_ID reads grades_header_id, so pick by value, not by name,
            /// when mapping a field.
            /// </summary>
            public const string GRADE_DETAIL_HEADER_ID = "gh_component_indicator";
            public const string GRADE_DETAIL_COMPONENT_ID = "grades_header_id";
            public const string GRADE_DETAIL_COMPONENT = "component_type";
            public const string GRADE_DETAIL_DESCRIPTION = "description";
            public const string GRADE_DETAIL_FORMULA_DESC = "formula_description";
            public const string GRADE_DETAIL_FORMULA = "formula";
            public const string GRADE_DETAIL_GRADE = "grades";
            /// <summary>
            /// The detail total is read from no_items, and GRADE_DETAIL_GRADE from grades, plural.
            /// </summary>
            public const string GRADE_DETAIL_TOTAL = "no_items";
            public const string GRADE_DETAIL_EQUIVALENT = "equivalent_grade";
            public const string GRADE_DETAIL_ABSENT = "absent";
            /// <summary>
            /// zero_base appears in both the grade and grade detail groups, so both record types
            /// carry the flag under one key.
            /// </summary>
            public const string GRADE_DETAIL_ZERO_BASE = "zero_base";
            public const string GRADE_DETAIL_ORDER = "comp_order";

            public const string OPEN_SECTIONS_SUBJECT_CODE = "sec_code";
            public const string OPEN_SECTIONS_SUBJECT_ID = "subject_id";
            public const string OPEN_SECTIONS_SUBJECT = "description";
            public const string OPEN_SECTIONS_SECTION = "section";
            public const string OPEN_SECTIONS_MINIMUM_STUDENTS = "min_stud";
            public const string OPEN_SECTIONS_MAXIMUM_STUDENTS = "max_stud";
            public const string OPEN_SECTIONS_LECTURE_UNITS = "lec_units";
            public const string OPEN_SECTIONS_LABORATORY_UNITS = "lab_units";
            public const string OPEN_SECTIONS_REGISTERED = "registered";
            /// <summary>
            /// The singular OPEN_SECTION prefix breaks the group's naming, and the value
            /// block_section is shared with PRE_REGISTERED_BLOCK.
            /// </summary>
            public const string OPEN_SECTION_IS_BLOCK = "block_section";
            public const string OPEN_SECTIONS_PAID = "paid";
            public const string OPEN_SECTIONS_SCHEDULE = "schedule";
            public const string OPEN_SECTIONS_SHOW = "show";


            public const string ISSUE_ID = "id";
            public const string ISSUE_SUMMARY = "summary";
            public const string ISSUE_DESCRIPTION = "description";
            public const string ISSUE_DATE_SUBMITTED = "date_submitted";
            public const string ISSUE_DATE_RESPONDED = "date_responded";
            public const string ISSUE_STATUS = "stat";
            public const string ISSUE_REMARK = "note";


            /// <summary>
            /// Unlike the other groups, these keys are position numbers held as strings, so a
            /// pre-advised course record is indexed by position; REMARKS jumps to position 25.
            /// Because they are strings, they serve as property or dictionary keys rather than as
            /// array indexes.
            /// </summary>
            public const string PRE_ADVISED_COURSE_ID = "0";
            public const string PRE_ADVISED_COURSE_COUNTER = "1";
            public const string PRE_ADVISED_COURSE_DESCRIPTION = "2";
            public const string PRE_ADVISED_COURSE_YEAR = "3";
            public const string PRE_ADVISED_COURSE_SEMESTER = "4";
            public const string PRE_ADVISED_COURSE_CREDITED = "5";
            public const string PRE_ADVISED_COURSE_LECTURE_UNITS = "6";
            public const string PRE_ADVISED_COURSE_LABORATORY_UNITS = "7";
            public const string PRE_ADVISED_COURSE_REMARKS = "25";

            /// <summary>
            /// The pre-advised limit is read from total_allowed_units, while the pre-registered one
            /// further down uses max_allowed_units.
            /// </summary>
            public const string PRE_ADVISED_ALLOWED_UNITS = "total_allowed_units";
            public const string PRE_ADVISED_REQUISITE = "requisite";
            public const string PRE_ADVISED_ELECTIVE = "elective";




            public const string PRE_REGISTERED_COURSE_ID = "subject_id";
            /// <summary>
            /// The pre-registered record reads its description under subject_description, not the
            /// plain description key used by the other groups.
            /// </summary>
            public const string PRE_REGISTERED_COURSE_DESCRIPTION = "subject_description";
            public const string PRE_REGISTERED_COURSE_COUNTER = "counter";
            public const string PRE_REGISTERED_COURSE_LECTURE_UNITS = "lec_units";
            public const string PRE_REGISTERED_COURSE_LABORATORY_UNITS = "lab_units";
            public const string PRE_REGISTERED_COURSE_SECTION_CODE = "sec_code";
            public const string PRE_REGISTERED_COURSE_ALLOWABLE_UNITS = "max_allowed_units";
            public const string PRE_REGISTERED_COURSE_SCHEDULE = "schedule";
            public const string PRE_REGISTERED_COURSE_BALANCE = "balance";
            /// <summary>
            /// School year and semester for pre-registered courses carry an adv_ prefix, unlike the
            /// sy1 and sem keys of grade and balance records.
            /// </summary>
            public const string PRE_REGISTERED_COURSE_SCHOOL_YEAR = "adv_sy1";
            public const string PRE_REGISTERED_COURSE_SEMESTER = "adv_sem";
            public const string PRE_REGISTERED_COURSE_STATUS = "status";
            public const string PRE_REGISTERED_COURSE_REMARKS = "remarks";
            public const string PRE_REGISTERED_COURSE_CREDITED = "credited";
            public const string PRE_REGISTERED_BLOCK = "block_section";
            public const string PRE_REGISTERED_LIABILITIES = "liabilities";
            public const string PRE_REGISTERED_IS_TERMINAL = "is_terminal_course";

            public const string FACEBOOK_SUCCESS = "success";
            public const string FACEBOOK_MESSAGE = "message";
        }

        /// <summary>
        /// Many constant names here repeat ones in JsonField but hold camelCase values. The two
        /// classes are separate, so a value here does not follow a change there, and a few entries
        /// exist in only one of them.
        /// </summary>
        public static class RealmField
        {
            /// <summary>
            /// id is reused as the identifier name across the student, course, issue and
            /// pre-advised groups.
            /// </summary>
            public const string STUDENT_ID = "id";
            public const string STUDENT_USERNAME = "username";
            public const string STUDENT_LAST_NAME = "lastName";
            public const string STUDENT_FIRST_NAME = "firstName";
            public const string STUDENT_MIDDLE_NAME = "middleName";
            public const string STUDENT_PROGRAM_ID = "programId";
            public const string STUDENT_CURRICULUM_YEAR = "curriculumYear";
            public const string STUDENT_YEAR_LEVEL = "yearLevel";
            public const string STUDENT_GENDER = "gender";
            public const string STUDENT_FACEBOOK_ID = "facebookId";
            public const string STUDENT_REGISTERED = "registered";
            public const string STUDENT_ENROLLED = "enrolled";
            public const string STUDENT_PHOTO = "photo";
            public const string STUDENT_CURRENT_SCHOOL_YEAR = "currentSchoolYear";
            public const string STUDENT_CURRENT_SEMESTER = "currentSemester";

            public const string CALENDAR_ACTIVITY_NAME = "name";
            public const string CALENDAR_ACTIVITY_START = "startDate";
            public const string CALENDAR_ACTIVITY_END = "endDate";

            /// <summary>
            /// Each group here starts with a student entry whose value is the same word, and
            /// COURSE_COLOR has no counterpart in JsonField.
            /// </summary>
            public const string COURSE_STUDENT = "student";
            public const string COURSE_ID = "id";
            public const string COURSE_DESCRIPTION = "description";
            public const string COURSE_SECTION = "section";
            public const string COURSE_ROOM_ID = "roomId";
            public const string COURSE_DAY_CODE = "dayCode";
            public const string COURSE_START_TIME = "startTime";
            public const string COURSE_END_TIME = "endTime";
            public const string COURSE_COLOR = "color";

            public const string BALANCE_STUDENT = "student";
            public const string BALANCE_OR_NO = "officialReceipt";
            public const string BALANCE_DATE = "date";
            public const string BALANCE_DESCRIPTION = "description";
            public const string BALANCE_AMOUNT = "amount";
            public const string BALANCE_PAID = "paid";
            
            public const string GRADE_STUDENT = "student";
            public const string GRADE_SECTION_CODE = "sectionCode";
            public const string GRADE_DESCRIPTION = "description";
            public const string GRADE_PRELIM_GRADE = "prelimGrade";
            public const string GRADE_MIDTERM_GRADE = "midtermGrade";
            /// <summary>
            /// The constant name is GRADE_FINALS_GRADE here but GRADE_FINAL_GRADE in JsonField, so
            /// switching the class prefix alone does not compile.
            /// </summary>
            public const string GRADE_FINALS_GRADE = "finalsGrade";
            public const string GRADE_POINT_GRADE = "pointGrade";
            public const string GRADE_LECTURE_UNITS = "lectureUnits";
            public const string GRADE_LABORATORY_UNITS = "laboratoryUnits";
            public const string GRADE_SEMESTER = "sem";
            public const string GRADE_SCHOOL_YEAR_FROM = "syFrom";
            public const string GRADE_SCHOOL_YEAR_TO = "syTo";
            /// <summary>
            /// sySem combines year and semester in one name and has no JsonField counterpart.
            /// </summary>
            public const string GRADE_SCHOOL_YEAR_SEMESTER = "sySem";
            public const string GRADE_ZERO_BASE = "zeroBase";

            public const string GRADE_DETAIL_STUDENT = "student";
            public const string GRADE_DETAIL_SECTION_CODE = "sectionCode";
            public const string GRADE_DETAIL_TERM_ID = "termId";
            public const string GRADE_DETAIL_COMPONENT_ID = "componentId";
            public const string GRADE_DETAIL_COMPONENT = "component";
            public const string GRADE_DETAIL_DESCRIPTION = "description";
            public const string GRADE_DETAIL_GRADE = "grade";
            public const string GRADE_DETAIL_TOTAL = "total";
            public const string GRADE_DETAIL_EQUIVALENT = "equivalent";
            public const string GRADE_DETAIL_ZERO_BASE = "zeroBase";

            public const string OPEN_SECTIONS_SUBJECT_ID = "subjectId";
            public const string OPEN_SECTIONS_SUBJECT = "subject";
            public const string OPEN_SECTIONS_SECTION = "section";
            public const string OPEN_SECTIONS_MINIMUM_STUDENTS = "minimumStudents";
            public const string OPEN_SECTIONS_MAXIMUM_STUDENTS = "maximumStudents";
            public const string OPEN_SECTIONS_LECTURE_UNITS = "lectureUnits";
            public const string OPEN_SECTIONS_LABORATORY_UNITS = "laboratoryUnits";
            public const string OPEN_SECTIONS_REGISTERED = "registered";
            public const string OPEN_SECTIONS_PAID = "paid";
            public const string OPEN_SECTIONS_SCHEDULE = "schedule";


            public const string ISSUE_STUDENT = "student";
            public const string ISSUE_ID = "id";
            public const string ISSUE_SUMMARY = "summary";
            public const string ISSUE_DESCRIPTION = "description";
            public const string ISSUE_DATE_SUBMITTED = "dateSubmitted";
            public const string ISSUE_DATE_RESPONDED = "dateResponded";
            public const string ISSUE_STATUS = "status";
            public const string ISSUE_REMARK = "remark";


            public const string PRE_ADVISED_COURSE_STUDENT = "student";
            public const string PRE_ADVISED_COURSE_ID = "id";
            public const string PRE_ADVISED_COURSE_COUNTER = "counter";
            public const string PRE_ADVISED_COURSE_DESCRIPTION = "description";
            public const string PRE_ADVISED_COURSE_YEAR = "year";
            public const string PRE_ADVISED_COURSE_SEMESTER = "semester";
            public const string PRE_ADVISED_COURSE_LECTURE_UNITS = "lectureUnits";
            public const string PRE_ADVISED_COURSE_LABORATORY_UNITS = "laboratoryUnits";
            public const string PRE_ADVISED_COURSE_REMARKS = "remarks";
            /// <summary>
            /// selected has no JsonField counterpart.
            /// </summary>
            public const string PRE_ADVISED_COURSE_SELECTED = "selected";


            public const string PRE_REGISTERED_COURSE_STUDENT = "student";
            public const string PRE_REGISTERED_COURSE_ID = "id";
            public const string PRE_REGISTERED_COURSE_DESCRIPTION = "description";
            public const string PRE_REGISTERED_COURSE_COUNTER = "counter";
            public const string PRE_REGISTERED_COURSE_LECTURE_UNITS = "lectureUnits";
            public const string PRE_REGISTERED_COURSE_LABORATORY_UNITS = "laboratoryUnits";
            public const string PRE_REGISTERED_COURSE_SECTION_CODE = "sectionCode";
            public const string PRE_REGISTERED_COURSE_ALLOWABLE_UNITS = "allowableUnits";
            public const string PRE_REGISTERED_COURSE_BALANCE = "balance";
            public const string PRE_REGISTERED_COURSE_SCHOOL_YEAR = "schoolYear";
            public const string PRE_REGISTERED_COURSE_SEMESTER = "semester";
            public const string PRE_REGISTERED_COURSE_STATUS = "status";
            public const string PRE_REGISTERED_COURSE_REMARKS = "remarks";
        }


        /// <summary>
        /// Mixes request parameter names, action strings and full web addresses, with no marker of
        /// which is which; only the three fields below are not const.
        /// </summary>
        public static class Endpoint
        {
            public const string PHP_FILE = "/aris_mobile_crud.php";            
            public const string TIP_FACEBOOK_PAGE_ID = "https://www.facebook.com/exampleschoolofficial/";
            public const string TIP_TWITTER_PAGE_ID = "https://twitter.com/exampleschoolofficial";
            public const string TIP_WEBSITE = "https://www.school.example/?q=news";
            public const string SCHOOL_HYMN = "https://www.school.example/?q=hymn";
            public const string SCHOOL_MARCH = "https://www.school.example/?q=march";

            /// <summary>
            /// These three are static fields rather than const, so code can reassign them while the
            /// app runs and every later reader sees the new value. isBeta holds text, so a check
            /// compares it as a string, not a bool.
            /// </summary>
            public static string PASS = "pass";
            public static string ROOT_URL = "https://school.example/aris/";
            public static string isBeta = "N";
            public const string DO_ACTION = "do_action";
            public const string LOGIN = "login";
            public const string LOGIN_USING_FACEBOOK = "login_using_fb";
            public const string STUDENT_NUMBER = "student_number";
            public const string USER_ID = "user_id";
            public const string PASSWORD = "password";
            public const string CAMPUS = "campus";
            /// <summary>
            /// fb_id is also JsonField.STUDENT_FACEBOOK_ID, so one string serves as both a request
            /// parameter and a response key.
            /// </summary>
            public const string FACEBOOK_ID = "fb_id";
            public const string FB_PLUGS = "https://www.facebook.com/plugins";
            public const string LINK_FACEBOOK = "update_fb_id";
            public const string UNLINK_FACEBOOK = "delete_fb_id";
            public const string IS_SENIOR_HIGH = "is_senior_high";
            public const string GET_SECTIONS = "get_available_sections";
            public const string GET_BLOCK_SECTIONS ="get_available_block_sections";
            public const string GET_SCHEDULE = "get_schedule";
            public const string GET_HOST = "get_host";
            public const string GET_ACCOUNT = "get_student_balance";
            /// <summary>
            /// The mixed-case name Get_ASSESSED_AMOUNT must be typed exactly as declared, unlike
            /// the other GET_ constants.
            /// </summary>
            public const string Get_ASSESSED_AMOUNT = "get_assessed_amount";
            public const string GET_GRADES = "get_grades";
            public const string GET_GRADES_SUMMARY = "get_grades_summary";
            public const string GET_GRADE_DETAILS = "get_grade_details";
            public const string GET_SCHOOL_CALENDAR = "get_academic_calendar";
            public const string GET_OPEN_SECTIONS = "get_open_sections";
            public const string GET_ISSUES = "get_issues";
            public const string GET_PRE_ADVISED_COURSE = "get_pre_advised_courses";
            public const string GET_PRE_REGISTERED_COURSES = "get_pre_registered_courses";
            public const string SUBMIT_REPORT = "submit_report";
            public const string SAVE_PRE_REGISTERED_COURSES = "save_pre_registered_course";
            public const string SAVE_REGISTERED_SECTIONS = "save_registered_sections";
            public const string CHECK_SECTION_CODE = "check_section_code";


            /// <summary>
            /// There are two spellings for school year and semester, with and without the enr_
            /// prefix; which constant a request uses decides the name sent.
            /// </summary>
            public const string ENROLL_SCHOOL_YEAR = "enr_sy1";
            public const string ENROLL_SEMESTER = "enr_sem";
            public const string ENROLL_SCHOOL_YEAR_1 = "sy1";
            public const string ENROLL_SEMESTER_1 = "sem";
            public const string LIST_OF_COURSES = "prereg_courses";
            public const string LIST_OF_SECTIONS = "reg_seccode";
            public const string STUDENT_NAME = "student_name";
            public const string MAX_SYSEM = "maxsysem";

            public const string SOURCE = "source";
            public const string PROGRAM_ID = "program_id";
            public const string YEAR_LEVEL = "year_level";
            public const string DEVICE_INFORMATION = "device_info";
            public const string SUBJECT = "subject";
            public const string DESCRIPTION = "description";
            public const string UPD = "upt";


            /// <summary>
            /// Shares its letters with the isBeta field, but it is a const parameter name, while
            /// isBeta is an assignable value.
            /// </summary>
            public const string IS_BETA = "is_beta";
            public const string REFRESH_INFORMATION = "refresh_student_info";
            
            public const string FB_SRC = "2wAAAB+LCAAAAAAAAANdjssKwjAQRb/GLNv6BIUgbgR3LtyXsZl2BtNmaKbm9019bIS7uvccuKQq8VCWKaWihQbvITyKJvSl+KnjIZYCHRZCcqQRW0szvlifFqtzzr+Uq9vlutzvVqFtuWHwuTEK92iVe/Q8oEnslOx6UxlC7kjttqpM7MH7mhAcjlbHCQ04EK2bMChka6w/2nsidpiX5w+NFFI93xD2+LVFLu4Ft2QfctsAAAA=";
    }

        /// <summary>
        /// Embedded resource names are built from the assembly namespace, the folder path joined by
        /// dots and the file name. Concatenating const strings is folded at compile time, so each
        /// entry is one literal. Resource lookup is case-sensitive, and icons sit under ROOT_ICON
        /// while images sit under ROOT_IMG.
        /// </summary>
        public static class Resources
        {
            private const string ROOT_ICON = "DALSALIA.Utils.icons.";
            private const string ROOT_IMG = "DALSALIA.Utils.img.";
            public const string DASHBOARD = ROOT_ICON + "dashboard-24px.svg";
            public const string HELP = ROOT_ICON + "icon_help.svg";
            public const string AVP = ROOT_ICON + "avp-24px.svg";
            public const string BALANCE = ROOT_ICON + "account-balance-24px.svg";
            public const string SECTION = ROOT_ICON + "find-section-24px.svg";
            public const string GRADES = ROOT_ICON + "grade-24px.svg";
            public const string PRE_ADVISED = ROOT_ICON + "pre-advised-24px.svg";
            public const string PRE_REGISTERED = ROOT_ICON + "pre-reg-24px.svg";
            public const string SCHEDULE = ROOT_ICON + "schedule-24px.svg";
            public const string CALENDAR = ROOT_ICON + "calendar-24px.svg";
            public const string LOGOUT = ROOT_ICON + "icon_logout.svg";
            public const string VIEW_TABLE = ROOT_ICON + "table-chart-24px.svg";
            public const string VIEW_CARDS = ROOT_ICON + "view-agenda-24px.svg";
            public const string VIEW_LIST = ROOT_ICON + "view-list-24px.svg";
            public const string REGISTERED = ROOT_ICON + "check-circle.svg";
            public const string PENDING_REG = ROOT_ICON + "cloud_upload.svg";
            /// <summary>
            /// EXPAND points to a PNG in the image folder, while EXPAND_MORE and EXPAND_LESS are
            /// SVGs in the icon folder.
            /// </summary>
            public const string EXPAND = ROOT_IMG + "nav_next.png";
            public const string EXPAND_MORE = ROOT_ICON + "expand_more.svg";
            public const string EXPAND_LESS = ROOT_ICON + "expand_less.svg";
            public const string ARIS1 = ROOT_IMG + "NewARIS1.png";
            public const string ARIS2 = ROOT_IMG + "NewARIS2.png";
            public const string ARIS3 = ROOT_IMG + "NewARIS3.png";
            public const string ARIS4 = ROOT_IMG + "NewARIS4.png";
            public const string ARIS_HEADER = ROOT_IMG + "header.png";
            public const string FB_LOGIN = ROOT_IMG + "fb_login.png";
            public const string FB_CONNECT = ROOT_IMG + "FacebookButton.png";
            public const string TIP_LOGO = ROOT_IMG + "tip_logo.png";
            public const string TIP_LOGO_BW = ROOT_IMG + "tip_bw.png";
            public const string LOGIN_TOP_LEFT =  ROOT_IMG + "topLeft_design.png";
            public const string LOGIN_BOT_RIGHT = ROOT_IMG + "botRight_design.png";
            public const string ARIS_LOGO = ROOT_IMG + "ARIS_Logo.png";
            public const string LOGIN_BG = ROOT_IMG + "aris_bg_design.png";
            public const string HYMN_BTN = ROOT_IMG + "tip_hymn.png";
            public const string MARCH_BTN = ROOT_IMG + "tip_march.png";
            public const string LOGIN_BG2 = ROOT_IMG + "login_bg.png";
            public const string LOGIN_BG_R = ROOT_IMG + "bg_right.png";
            public const string ARIS_LOGO_EMP = ROOT_IMG + "logo_aris.png";
            public const string TIP_COMM = ROOT_IMG + "aris_tip.png";
            public const string LOGIN_BAR = ROOT_IMG + "login_designBar.png";

            public const string MASTER_AVP = ROOT_IMG + "Master_audio_visual.png";
            public const string MASTER_CALENDAR = ROOT_IMG + "Master_calendar.png";
            public const string MASTER_DASHBOARD = ROOT_IMG + "Master_dashboard.png";
            public const string MASTER_GRADES = ROOT_IMG + "Master_grades.png";
            public const string MASTER_LOGOUT = ROOT_IMG + "Master_logout.png";
            public const string MASTER_ADVISED = ROOT_IMG + "Master_pre_advised.png";
            public const string MASTER_REGISTERED = ROOT_IMG + "Master_pre_registered.png";
            public const string MASTER_SCHEDULE = ROOT_IMG + "Master_schedule.png";
            public const string MASTER_SEARCH = ROOT_IMG + "Master_search.png";
            public const string MASTER_BALANCE = ROOT_IMG + "Master_student_balance.png";
            public const string MASTER_SUPPORT = ROOT_IMG + "Master_support.png";
            public const string PROFILE_BACKGROUND = ROOT_IMG + "nav_bg3.png";
            public const string PROGRAM = ROOT_IMG + "ProgramIcon.png";
            public const string YEARLEVEL = ROOT_IMG + "YearLevelIcon.png";
            public const string SEMESTER = ROOT_IMG + "SemIcon.png";
            public const string NONE = "";
            
        }


        /// <summary>
        /// Several messages begin with a space that is part of the text, so code that compares or
        /// joins them must keep that space.
        /// </summary>
        public static class Msg
        {
            public const string DISCARD_TITLE = "Discard changes?";
            public const string DISCARD_OK = "Discard";
            public const string DISCARD_CANCEL = "Cancel";
            public const string DISCARD_BACK = "You have unsaved changes. Going back will discard the changes you made in this transaction.";
            public const string DISCARD_RELOAD = "You have unsaved changes. Reloading will discard the changes you made in this transaction.";

            public const string REFRESH_CANCELLED = " Update Cancelled";
            public const string REFRESH_FAILED = " Update failed, Please try again.";
            public const string REFRESHING = " Updating, Please wait...";
            public const string CHECK_CONN = "Please check your internet connection";
            public const string NO_CONN = " Not connected to the internet";
            public const string SERVER_ERROR = "Sorry for the inconvenience. We'll fix it as soon as possible.";
            public const string CONN_LOST = "Can't connect to the server";
            public const string CONNECTING = "Connecting to server...";
            public const string NO_GRADE_DETAILS = "Grade details are not available";
            public const string RELOAD_PRE_ADVISED = "Reloading will undo your current selection(s)";
            public const string TITLE_RELOAD_PRE_ADVISED = "Reload courses?";
            public const string TEXT_RELOAD = "Reload";
            public const string TEXT_DELETE = "Delete";
            public const string TITLE_DELETE_EXISTING = "Overwrite existing pre-registered courses?";
            public const string DELETE_EXISTING = "You have existing pre-registered courses. Saving will overwrite these courses and you may be required to undergo the validation process again.";
            /// <summary>
            /// The text shown for this constant is Save, although its name mentions delete.
            /// </summary>
            public const string TEXT_DELETE_EXISING = "Save";
            public const string LIST_UPDATED = " Data has been updated";
            public const string CANCEL = "Cancel";
            public const string REGISTER = "Submitting...";
            public const string SUBMITTED = "Submitted";
            public const string SUBMIT_ERROR = "Error while trying to add courses to pre-register.Please check your data.";
            public const string TRANSACTION_FAILED = "Transaction Failed";
            public const string INVALID_CREDENTIALS = " Invalid credentials";
            public const string ALL_FIELDS_REQUIRED = " All fields are required";
            public const string APP_EXIT_TITLE = "Exit ARIS?";
            public const string APP_EXIT_MESSAGE = "";
            public const string APP_EXIT_NOTIF = "";
            public const string EXIT = "Exit";
            public const string ADD_NEW_CALENDAR = "School";
            public const string SELECT_CALENDAR = "Select a Calendar Account";
            public const string NO_PREREGISTRATION_SCHED = "Schedule for Pre-Registration is not on-going.";
            public const string NO_ENROLLMENT_SCHED = "Enrollment is not on-going.";

            public const string CONFIRM_SAVE_TRANSACTION = "Saving this transaction will update the schedule of your pre-registered courses.";
            public const string CONFIRM_SAVE_TITLE = "Save Transaction";
            public const string CONFIRM_SAVE = "Save";


        }

        /// <summary>
        /// The seven texts are numbered in the order they describe: setup, schedules, grades,
        /// calendar, sections, balance, then finishing, so adding a step in between means
        /// renumbering the later ones.
        /// </summary>
        public static class Loading
        {
            public const string MSG_1 = "Please wait while we configure the application";
            public const string MSG_2 = "Preparing your class schedules";
            public const string MSG_3 = "Obtaining all your academic grade records";
            public const string MSG_4 = "Setting up your school calendar for this year";
            public const string MSG_5 = "Collecting list of available sections for you";
            public const string MSG_6 = "Calculating your account balance";
            public const string MSG_7 = "Finishing up...";
        }
    }
}
