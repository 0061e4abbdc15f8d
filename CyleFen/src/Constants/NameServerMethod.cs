namespace CyleFen.Constants
{
    /// <summary>
    /// Values for the "method" field of requests to the main server; each must match the server
    /// name exactly.
    /// </summary>
    public class NameServerMethod
    {
        /// <summary>
        /// Инициализация
        /// </summary>
        public const string Init = "init";


        /// <summary>
        /// Отправка ошибки
        /// </summary>
        public const string Error = "error";


        /// <summary>
        /// Сообщения пользователя
        /// </summary>
        public const string Message = "messages";


        /// <summary>
        /// Получение новых сообщений
        /// </summary>
        public const string NewMessage = "new_messages";


        /// <summary>
        /// Отправка сообщения
        /// </summary>
        public const string SendMessage = "sendmessage";


        /// <summary>
        /// Оценки
        /// </summary>
        public const string Grades = "grades";


        /// <summary>
        /// Информация о преподавателе
        /// </summary>
        public const string TeacherInfo = "teacher";


        /// <summary>
        /// Получение списка преподавателей\пользователей
        /// </summary>
        public const string Teachers = "teachers";

        /// <summary>
        /// Текущий день и время
        /// </summary>
        public const string CurrentDatetime = "current_datetime";


        /// <summary>
        /// Текущие приказы
        /// </summary>
        public const string Orders = "orders";
    }
}
