/*
 * Fills the side menu from the stored student: the header fields, a fixed list of items, and
 * enrollment entries for some students only. The constructor reads the student once and calls
 * UpdateMenu, so any later call reuses that same object. UpdateMenu groups the items by Heading
 * into Groupings, which are exposed through HomeMenuItemsGrouped.
 */
using DALSALIA.Models;
using Xamarin.Forms;
using System.Windows.Input;
using DALSALIA.Utils;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace DALSALIA.ViewModels
{
    public class MasterViewModel : BaseViewModel
    {
        /// <summary>
        /// Read once from realm in the constructor; UpdateMenu does not reload it.
        /// </summary>
        StudentModel studentModel;
        string name, progYear, sysem;
        ImageSource profImg;

        public List<HomeMenuItem> MenuItems;
        public ObservableCollection<Groupings<string, HomeMenuItem>> HomeMenuItemsGrouped { get; set; }


        public string FullName
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged(nameof(FullName));
            }
        }

        public string ProgYear
        {
            get { return progYear; }
            set
            {
                progYear = value;
                OnPropertyChanged(nameof(ProgYear));
            }
        }

        public ImageSource ProfileImg
        {
            get
            {
                return profImg;
            }
            set
            {
                profImg = value;
                OnPropertyChanged("ProfileImg");
            }
        }
        
        public string CurrentSchoolYearAndSemester
        {
            get { return sysem; }
            set
            {
                sysem = value;
                OnPropertyChanged(nameof(CurrentSchoolYearAndSemester));
            }
        }

        Image dashboard = new Image();


        /// <summary>
        /// Loaded from an embedded resource by its full manifest name.
        /// </summary>
        public ImageSource ProfBG { get; set; } = ImageSource.FromResource("DALSALIA.Utils.img.nav_bg3.png");

        public MasterViewModel()
        {
            studentModel = realm.GetStudent();

            dashboard.Source = ImageSource.FromResource("outline_announcement_black_18dp.png");

            UpdateMenu();
        }

        public void UpdateMenu()
        {
            FullName = studentModel.Name;
            ProgYear = studentModel.ProgramAndYear;
            ProfileImg = studentModel.Photo;
            CurrentSchoolYearAndSemester = studentModel.CurrentSemesterAndSchoolYear;


            // Dashboard has an empty Heading, so it forms its own group without a header line.
            MenuItems = new List<HomeMenuItem>
            {   
                        new HomeMenuItem {Id = MenuItemType.Dashboard, Icon = ImageSource.FromResource("DALSALIA.Utils.img.Master_dashboard.png"), Title="Dashboard",Heading= string.Empty,   ShowLine =false},
                        new HomeMenuItem {Id = MenuItemType.SchoolCalendar, Icon = ImageSource.FromResource("DALSALIA.Utils.img.Master_calendar.png"), Title="Calendar",Heading = "Information",  ShowLine =true },
                new HomeMenuItem {Id = MenuItemType.ScheduleTabbed, Icon = ImageSource.FromResource("DALSALIA.Utils.img.Master_schedule.png"), Title="Class Schedule",Heading = "Information",  ShowLine =true},
                new HomeMenuItem {Id = MenuItemType.Grades, Icon = ImageSource.FromResource("DALSALIA.Utils.img.Master_grades.png"), Title="Grades",Heading = "Information",  ShowLine =true },
                        new HomeMenuItem {Id = MenuItemType.Balance, Icon = ImageSource.FromResource("DALSALIA.Utils.img.Master_student_balance.png"), Title="Student Balance",Heading = "Information", ShowLine =true},
            };

            // Either case counts as senior high, as in MainViewModel.
            var isShs = char.ToUpper(studentModel.id[0]).Equals('S');

            // The three enrollment items are added only when the student is not graduated, the id
            // does not start with S, the student is not enrolled, and both menu.prereg and
            // menu.register are true.
            if (!studentModel.IsGraduated && !isShs && !studentModel.enrolled && studentModel.menu.prereg &&
                studentModel.menu.register)
            {
                MenuItems.Add(new HomeMenuItem
                {
                    Id = MenuItemType.OpenSection,
                    Icon = ImageSource.FromResource("DALSALIA.Utils.img.Master_search.png"),
                    Title = "Find Available Section",
                    Heading = "Enrollment",
                    ShowLine = true
                });

                MenuItems.Add(new HomeMenuItem
                {
                    Id = MenuItemType.PreAdvised,
                    Icon = ImageSource.FromResource("DALSALIA.Utils.img.Master_pre_advised.png"),
                    Title = "Pre-Register Courses",
                    Heading = "Enrollment",
                    ShowLine = true
                });

                MenuItems.Add(new HomeMenuItem
                {
                    Id = MenuItemType.PreRegistered,
                    Icon = ImageSource.FromResource("DALSALIA.Utils.img.Master_pre_registered.png"),
                    Title = "Register Courses",
                    Heading = "Enrollment",
                    ShowLine = true
                });
            }

            // Added after the enrollment items, so "Others" stays the last group.
            MenuItems.Add(new HomeMenuItem {Id = MenuItemType.AVP, Icon = ImageSource.FromResource("DALSALIA.Utils.img.Master_audio_visual.png"), Title="Audio Visual Presentation", Heading = "Others",  ShowLine =true});
            MenuItems.Add(new HomeMenuItem {Id = MenuItemType.HelpAndSupport, Icon = ImageSource.FromResource("DALSALIA.Utils.img.Master_support.png"), Title="Help and Support", Heading = "Others", ShowLine =true});

            // GroupBy keeps the order in which headings first appear. With enrollment shown, the
            // groups run "", "Information", "Enrollment", "Others"; without it, the Enrollment
            // group is absent.
            var sorted = from item in MenuItems
                         group item by item.Heading into itemsGrouped
                         select new Groupings<string, HomeMenuItem>(itemsGrouped.Key, itemsGrouped);
            // The collection the menu list was given is refilled, so a later UpdateMenu shows.
            HomeMenuItemsGrouped = HomeMenuItemsGrouped ?? new ObservableCollection<Groupings<string, HomeMenuItem>>();
            HomeMenuItemsGrouped.Clear();
            foreach (var group in sorted)
                HomeMenuItemsGrouped.Add(group);
        }
    }

    /// <summary>
    /// An observable list of one group's items plus its key, with display values derived from the
    /// key.
    /// </summary>
    public class Groupings<K, T> : ObservableCollection<T>
    {
        public K Key { get; private set; }

        public double Height { get; private set; }

        public bool ShowLine { get; private set; }

        public Groupings(K key, IEnumerable<T> items)
        {
            Key = key;
            // An empty key gives height 1 and no line; any other key, such as "Others", gives
            // height 30 and a line.
            Height = string.IsNullOrEmpty(Key.ToString()) ? 1 : 30;
            ShowLine = !Key.ToString().Equals(string.Empty);
            // Adding through Items fills the collection without raising change notifications,
            // which is fine because nothing is listening yet during construction.
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
