/*
 * Shows a student's or a teacher's lesson schedule, grouped by day, with buttons that switch
 * between the previous, current and next week. The constructor reads a cached JSON response from
 * the application properties under "ScheduleData". If there is none, it sends a request whose form
 * fields depend on the user type, caches the raw answer, deserializes it into _scheduleData and
 * shows the current week. The refresh toolbar item clears the cache and repeats the request. Each
 * week's entries become display records, which are grouped by a day label into Grouping
 * collections that serve as the list's source.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CyleFen.CommonClass;
using CyleFen.Constants;
using CyleFen.Enums;
using CyleFen.Models;
using CyleFen.Models.Dto.Request;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;

namespace CyleFen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Schedule : ContentPage
    {
        public Schedule()
        {
			InitializeComponent();

            CreateRefreshButton();
            
            // With a cached response no request is sent. _studentSchedule then keeps its field
            // initializer value, because CreateDictionaryForGetSchedule is not called on this
            // path.
            if (Application.Current.Properties.TryGetValue("ScheduleData", out var scheduleDataString))
            {
                var scheduleJson = Convert.ToString(Application.Current.Properties["ScheduleData"]);
                _scheduleData = JsonConvert.DeserializeObject<ScheduleRequestDto>(scheduleJson);
                CurrentWeek(null, null);
            }
            else
            {
                _ = SendingDataForGettingSchedule();
                // SendingDataForGettingSchedule is not awaited and returns at its first await, so
                // this hides the overlay before the request finishes; CurrentWeek then shows and
                // hides it again once data arrives.
                DataLoadingIndicator.IsVisible = false;
            }
            
        }

        private ScheduleRequestDto _scheduleData;
        /// <summary>
        /// Chooses how ConvertDataSchedule fills the teacher column. CreateDictionaryForGetSchedule
        /// sets it again from the same user type test before each request.
        /// </summary>
        private bool _studentSchedule = SavingData.UserType != UserType.Teacher;

        private async Task SendingDataForGettingSchedule()
        {
            var scheduleDataResult = string.Empty;
            var dictionarySchedule = CreateDictionaryForGetSchedule();
            
            try
            {
                scheduleDataResult = await OperationWithServer.SendRequestDictionary(dictionarySchedule);
            }
            catch (Exception e)
            {
                // On failure the method returns before caching or deserializing, so _scheduleData
                // keeps whatever week data it already held.
                var errorMessage = CommonMethods.SendErrorMessage($"{GetType()}.{nameof(SendingDataForGettingSchedule)}: {e.Message}");

                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                return;
            }

            // The raw response string is stored so that a later Schedule instance can deserialize
            // it without a request.
            Application.Current.Properties["ScheduleData"] = scheduleDataResult;
            _scheduleData = JsonConvert.DeserializeObject<ScheduleRequestDto>(scheduleDataResult);
            
            CurrentWeek(null, null);
        }

        private void GetDataSchedule(DataWeek dataMySchedule)
        {
            // A week that never loaded, or an empty one, clears the list and shows the footer
            // message in its place.
            if (dataMySchedule == null || dataMySchedule.data.Length == 0)
            {
                NoData.IsVisible = true; 
                List_Schedule.ItemsSource = null;
                return;
            }
            
            // GroupBy keeps the order in which keys and elements first appear, so days and lessons
            // stay in server order. For example, two entries with the same weekday and date form
            // one group holding two lessons.
            var sortedScheduleGroup = new ObservableCollection<Grouping<string, ScheduleInfo>>(ConvertDataSchedule(dataMySchedule, _studentSchedule)
                .GroupBy(p => p.date)
                .Select(g => new Grouping<string, ScheduleInfo>(g.Key, g)));

            List_Schedule.ItemsSource = sortedScheduleGroup;

            NoData.IsVisible = false;
        }

        private List<ScheduleInfo> ConvertDataSchedule(DataWeek dataMySchedule, bool studentSchedule)
        {
            var scheduleInfoList = new List<ScheduleInfo>();

            foreach (var elem in dataMySchedule.data)
            {
                var scheduleInfo = new ScheduleInfo
                {
                    date = CommonMethods.GetDayOfWeek(elem.weekday) + " (" + elem.date + ")",
                    time = elem.time,
                    place = elem.place == null || elem.classroom == null ? elem.notes : elem.classroom + " - " + elem.place
                };

                if(elem.type != null)
                {
                    scheduleInfo.type = " (" + elem.type + ")";
                }

                scheduleInfo.discipline = elem.discipline;
                
                // Notes are appended unless they are null, empty or equal to the place text.
                // Discipline "Math" with notes "online" becomes "Math (online)".
                if (elem.notes != null && elem.place != elem.notes && elem.notes != "")
                {
                    scheduleInfo.discipline = scheduleInfo.discipline + " (" + elem.notes + ")";
                }

                // For students this column holds the teacher's family name and name. For teachers
                // it holds the group, the speciality and the course, followed by "курс".
                scheduleInfo.teacher = studentSchedule ? elem.teacher_family + " " + elem.teacher_name : elem.group + ", " + elem.speciality + " " + elem.course + " курс";
                    
                scheduleInfoList.Add(scheduleInfo);
            }

            return scheduleInfoList;
        }


        private Dictionary<string, string> CreateDictionaryForGetSchedule()
        {
            // Any user type other than Teacher takes the student branch. That branch sends an
            // empty "teacher" value, and the teacher branch sends no "group" key.
            if (SavingData.UserType != UserType.Teacher)
            {
                _studentSchedule = true;
                return new Dictionary<string, string>()
                {
                    {"form", SavingData.StudentFormsOfStudy},
                    {"speciality", SavingData.SpecialtyOfStudyStudent},
                    {"course", SavingData.StudentCourseOfStudy},
                    {"group", SavingData.StudentGroupNumber},
                    {"teacher", ""},
                    {"action", "lau_shedule_students_show"}
                };
            }

            _studentSchedule = false;
            return new Dictionary<string, string>()
            {
                {"form", ""},
                {"speciality", ""},
                {"course", ""},
                {"teacher", SavingData.TeacherScheduleId},
                {"action", "lau_shedule_students_show"}
            };
        }
        
        /// <summary>
        /// An observable list of one day's lessons, with Name carrying the grouping key (the day
        /// label). Adding through Items fills the list without raising a change notification per
        /// item, before the collection is assigned to the list view.
        /// </summary>
        class Grouping<TK,T> : ObservableCollection<T>
        {
            public TK Name { get; }
            public Grouping(TK name, IEnumerable<T> items)
            {
                Name = name;
                foreach (var item in items)
                    Items.Add(item);
            }
        }

        private void CreateRefreshButton()
        {
            var refreshButton = new ToolbarItem
            {
                Text = "Обновить",
                Order = ToolbarItemOrder.Primary,
                Priority = 0,
                IconImageSource = "ic_update_button.png"
            };

            refreshButton.Clicked += async (s, e) =>
            {
                // The key is removed first, so its presence after the awaited call shows that this
                // request got an answer.
                Application.Current.Properties.Remove("ScheduleData");
                
                await SendingDataForGettingSchedule();
                
                // Only a request that got an answer puts the cache key back.
                if (Application.Current.Properties.ContainsKey("ScheduleData"))
                {
                    // The toast stays for 3000 milliseconds.
                    await this.DisplayToastAsync("Расписание было обновлено.", 3000);
                }
            };
            
            ToolbarItems.Add(refreshButton);
        }

        /// <summary>
        /// Each week button redraws from _scheduleData, which holds the previous, current and next
        /// weeks, so switching weeks needs no request. Until a schedule has loaded it is null.
        /// </summary>
        private void PreviousWeek(object sender, EventArgs e)
        {
            DataLoadingIndicator.IsVisible = true;
            
            GetDataSchedule(_scheduleData?.Previous);
            
            DataLoadingIndicator.IsVisible = false;
        }

        /// <summary>
        /// Also called directly with null arguments after data is loaded, so it ignores sender and
        /// e.
        /// </summary>
        private void CurrentWeek(object sender, EventArgs e)
        {
            DataLoadingIndicator.IsVisible = true;
            
            GetDataSchedule(_scheduleData?.Current);
            
            DataLoadingIndicator.IsVisible = false;
        }
        
        private void NextWeek(object sender, EventArgs e)
        {
            DataLoadingIndicator.IsVisible = true;
            
            GetDataSchedule(_scheduleData?.Next);
            
            DataLoadingIndicator.IsVisible = false;
        }
    }
}
