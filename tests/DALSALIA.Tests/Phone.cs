using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using DALSALIA.Models;
using Xamarin.Essentials;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DALSALIA.Tests
{
    /// <summary>
    /// The phone's data folder for the tests: a fresh one each time, with one student signed in.
    /// </summary>
    static class Phone
    {
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "dalsalia-tests-" + Environment.ProcessId);

        [ModuleInitializer]
        internal static void Init()
        {
            Environment.SetEnvironmentVariable("HOME", Home);
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
        }

        public static void Clear()
        {
            if (Directory.Exists(Home))
                Directory.Delete(Home, true);
            Directory.CreateDirectory(Home);
        }

        /// <summary>Stores a student and signs them in as login does ("username;id").</summary>
        public static StudentModel SignIn(RealmsManager realm, string id = "2019-0001", string username = "ana")
        {
            var student = new StudentModel { Key = username + id, id = id, username = username };
            realm.Add(student).Wait();
            Preferences.Set("student_number", username + ";" + id);
            Preferences.Set("user_id", username);
            return student;
        }
    }
}
