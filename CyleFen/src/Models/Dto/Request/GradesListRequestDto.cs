using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Request
{
    /// <summary>
    /// Grades reply; each entry is one discipline with its grade and teacher.
    /// </summary>
    public class GradesListRequestDto : BaseRequestDto
    {
        /// <summary>
        /// Список оценок
        /// </summary>
        [JsonProperty("grades")]
        public DisciplineData[] GradeList { get; set; }
    }

    /// <summary>
    /// Данные о дисциплине
    /// </summary>
    public class DisciplineData
    {
        /// <summary>
        /// Название дисциплины
        /// </summary>
        [JsonProperty("name")]
        public string NameDiscipline { get; set; }


        /// <summary>
        /// Тип дисциплины
        /// </summary>
        [JsonProperty("type")]
        public string TypeIdDiscipline { get; set; }


        /// <summary>
        /// Название типа дисциплины
        /// </summary>
        [JsonProperty("type_name")]
        public string TypeNameDiscipline { get; set; }


        /// <summary>
        /// Номер семестра
        /// </summary>
        [JsonProperty("semester")]
        public string NumberOfSemester { get; set; }


        /// <summary>
        /// Оценка
        /// Неудовлетворительно 2
        /// Удовлетворительно 3  
        /// Хорошо 4            
        /// Отлично 5 
        /// Зачёт зач  
        /// Незачёт нз 
        /// </summary>
        [JsonProperty("grade")]
        public string grade { get; set; }


        /// <summary>
        /// Задолженность
        /// </summary>
        public bool IsDuty { get; set; }


        /// <summary>
        /// Информация о преподавателе
        /// </summary>
        [JsonProperty("teacher")]
        public TeacherInfo Teacher = new TeacherInfo();
    }

    /// <summary>
    /// Информация о преподавателе
    /// </summary>
    public class TeacherInfo
    {
        /// <summary>
        /// Id преподавателя
        /// </summary>
        [JsonProperty("id")]
        public string TeacherId { get; set; }


        /// <summary>
        /// Полное имя преподавателя
        /// </summary>
        [JsonProperty("name")]
        public string FullNameTeacher { get; set; }

    }
}
