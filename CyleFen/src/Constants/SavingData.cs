using CyleFen.Enums;
using CyleFen.Models.Dto.Response;
using System.Net.Http;

namespace CyleFen.Constants
{
    /// <summary>
    /// App-wide mutable state in statics, set at login and read everywhere; clear it on logout.
    /// </summary>
    public class SavingData
    {
        public static string Login;
       
        /// <summary>
        /// Sent in every auth block, including error reports.
        /// </summary>
        public static string Password;
        
        /// <summary>
        /// Http клиент считать только инициализированным
        /// </summary>
        public static readonly HttpClient Client = new HttpClient();
        
        public static string Name;
        
        public static string LastName;

        /// <summary>
        /// Defaults to Unknown (0) until login sets it.
        /// </summary>
        public static UserType UserType;

        
        /// <summary>
        /// Форма обучения
        /// </summary>
        public static string StudentFormsOfStudy;


        /// <summary>
        /// Направление обучения
        /// </summary>
        public static string SpecialtyOfStudyStudent;


        /// <summary>
        /// Номер курса студента
        /// </summary>
        public static string StudentCourseOfStudy;
        
        
        /// <summary>
        /// Номер группы студента
        /// </summary>
        public static string StudentGroupNumber;
        

        /// <summary>
        /// Id преподавателя для получения расписания
        /// </summary>
        public static string TeacherScheduleId;

        /// <summary>
        /// Ключ для шифрования
        /// </summary>
        public static string KeyEncrypt;

        /// <summary>
        /// Программа запущена
        /// </summary>
        public static bool ProgramIsLive;
    }
}
