/*
 * Loads the signed-in student's grades from the server and shows them as a list, with a picker to
 * filter them by semester. The constructor starts LoadingDataGrades, which sends the saved login
 * and password through SendRequest_LoadingDataGrades and deserializes the reply. A failed request,
 * an empty reply or denied access each show an alert and hide the loading indicator. Otherwise
 * each record becomes a DisciplineData row in _data, and the picker gets one entry per run of
 * equal semester numbers. SelectPicker then filters _data by matching the picker's text against
 * each row's semester text.
 */
using System.Collections.Generic;
using CyleFen.CommonClass;
using System;
using CyleFen.Constants;
using CyleFen.Models.Dto.Request;
using CyleFen.Models.Dto.Response;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyleFen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Grades : ContentPage
    {
        /// <summary>
        /// Holds every row from the load, with semester text in the same "N cеместр" form as the
        /// picker items, so SelectPicker can filter it by plain string equality.
        /// </summary>
        readonly List<DisciplineData> _data = new List<DisciplineData>();

        public Grades()
        {
            InitializeComponent();
            // This async void call returns at its first await, and hides the indicator once the
            // grades are shown or an error is.
            LoadingDataGrades();
        }

        private async void LoadingDataGrades()
        {
            string gradesData = null;

            try
            {
                // Any exception from the request is caught here and shown in an alert with the
                // text that SendErrorMessage returns.
                gradesData = await SendRequest_LoadingDataGrades();
            }
            catch (Exception ex)
            {
                var error = CommonMethods.SendErrorMessage($"{GetType()}.{nameof(LoadingDataGrades)}: {ex.Message}");
                await DisplayAlert("Произошла ошибка", error, "Ок");
                DataLoadingIndicator.IsVisible = false;

                return;
            }

            if (string.IsNullOrWhiteSpace(gradesData))
            {
                var error = CommonMethods.SendErrorMessage($"{GetType()}.{nameof(LoadingDataGrades)}: {nameof(gradesData)} was empty");
                await DisplayAlert("Произошла ошибка", error, "Ок");
                DataLoadingIndicator.IsVisible = false;

                return;
            }

            var gradesDataRequest = JsonConvert.DeserializeObject<GradesListRequestDto>(gradesData);

            // Access is compared as the string "false", not as a boolean.
            if (gradesDataRequest.Access == "false")
            {
                await DisplayAlert("Ошибка входа", "Вы ввели неправильные входные данные. Пожалуйста, проверьте логин и пароль.", "Ок");
                DataLoadingIndicator.IsVisible = false;

                return;
            }

            // A student with no grades yet gets an empty list and picker.
            if (gradesDataRequest.GradeList.Length == 0)
            {
                DataLoadingIndicator.IsVisible = false;

                return;
            }

            string kol = gradesDataRequest.GradeList[gradesDataRequest.GradeList.Length - 1].NumberOfSemester;
            int[] NumSem = new int[int.Parse(kol)];

            for (int i = 0; i < int.Parse(kol); i++)
            {
                NumSem[i] = 0;
            }

            // The first record always adds a picker entry; later records add one only when their
            // semester differs from the record before. For semesters 1,1,2,2,3 the picker gets
            // three entries, but for 1,2,1 it gets "1 cеместр" twice, so records are expected to
            // arrive grouped by semester.
            Picker_grades.Items.Add(gradesDataRequest.GradeList[0].NumberOfSemester + " cеместр");

            for (int i = 0; i < gradesDataRequest.GradeList.Length; i++)
            {
                // Rewrites the type name in place: "Дисциплина" becomes empty, and any other type
                // T becomes " [T]". A discipline X of type T is then shown as "X [T]", and the
                // bracketed form is also stored in TypeNameDiscipline.
                gradesDataRequest.GradeList[i].TypeNameDiscipline = gradesDataRequest.GradeList[i].TypeNameDiscipline != "Дисциплина" ? " [" + gradesDataRequest.GradeList[i].TypeNameDiscipline + "]" : "";

                _data.Add(new DisciplineData
                {
                    grade = gradesDataRequest.GradeList[i].grade,
                    NameDiscipline = gradesDataRequest.GradeList[i].NameDiscipline + gradesDataRequest.GradeList[i].TypeNameDiscipline,
                    NumberOfSemester = gradesDataRequest.GradeList[i].NumberOfSemester + " cеместр",
                    TypeIdDiscipline = gradesDataRequest.GradeList[i].TypeIdDiscipline,
                    TypeNameDiscipline = gradesDataRequest.GradeList[i].TypeNameDiscipline,
                    IsDuty = CheckingUnsuccessfulCourse(gradesDataRequest.GradeList[i].grade)
                });


                //Если занятие не самое первое
                //То смотрим на номер семестра предыдущего занятия
                //И если номер семестра не равен номеру семестра предыдущего занятия
                //То добавляем этот номер в список семестров
                if (i != 0 && gradesDataRequest.GradeList[i - 1].NumberOfSemester
                    != gradesDataRequest.GradeList[i].NumberOfSemester)
                {
                    Picker_grades.Items.Add(gradesDataRequest.GradeList[i].NumberOfSemester + " cеместр");
                }
            }

            // The list is bound only after every row has been built.
            DataOpen.ItemsSource = _data;
            DataLoadingIndicator.IsVisible = false;
        }

        private async Task<string> SendRequest_LoadingDataGrades()
        {
            // Posts the saved credentials with the Grades method name to Url.RequestUrl and
            // returns the raw response string for LoadingDataGrades to parse.
            return await OperationWithServer.SendRequest<BaseAuthorizationResponseDto>(new BaseAuthorizationResponseDto
            {
                AuthorizationData = new AuthorizationData
                {
                    Login = SavingData.Login,
                    Password = SavingData.Password
                },
                Method = NameServerMethod.Grades
            },
            Url.RequestUrl);
        }

        /// <summary>
        /// True only for these three exact grade strings; any other grade, including null, gives
        /// false and the row is not flagged in IsDuty.
        /// </summary>
        private bool CheckingUnsuccessfulCourse(string grade)
        {
            return grade == "Незачет" ||
                   grade == "Недопуск" ||
                   grade == "Неудовлетворительно";
        }

        private void SelectPicker(object sender, EventArgs e)
        {
            var outDataGrades = new List<DisciplineData>();

            outDataGrades.Clear();

            // Both sides carry the same " cеместр" suffix, so the selected picker text matches the
            // NumberOfSemester of every row from that semester.
            var gradesFromSemester = _data.Where(grades => grades.NumberOfSemester == Picker_grades.Items[Picker_grades.SelectedIndex]);

            foreach (var discipline in gradesFromSemester)
            {
                // The filtered rows copy only the name, the grade and the failing flag, with a
                // null name or grade replaced by an empty string.
                outDataGrades.Add(new DisciplineData
                {
                    NameDiscipline = discipline.NameDiscipline ?? "",
                    grade = discipline.grade ?? "",
                    IsDuty = CheckingUnsuccessfulCourse(discipline.grade),
                });
            }

            // Only ItemsSource is replaced and _data is left unchanged, so each later selection
            // filters the full set again.
            DataOpen.ItemsSource = outDataGrades;
        }
    }
}
