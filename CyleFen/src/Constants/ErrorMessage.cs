/*
 * Russian error texts shown to the user, kept as title and body pairs for general, login,
 * authorization and saving failures. CommonMethods.SendErrorMessage returns one of three bodies
 * here, chosen by connectivity and the exception text.
 */
namespace CyleFen.Constants
{
    public class ErrorMessage
    {
        //Сообщения об ошибках
        public const string DefaultTitleError = "Произошла ошибка";


        public const string NoAnswerFromServerTitle = "Не удалось получить ответ от сервера";


        /// <summary>
        /// Returned by SendErrorMessage after it starts an error report to the server.
        /// </summary>
        public const string DefaultBodyError = "Попробуйте повторить действие или напишите об ошибке разработчикам";


        /// <summary>
        /// Returned when the device has no internet access. No error report is sent in that case.
        /// </summary>
        public const string BodyErrorNoInternet = "Отсутствует подключение к интернету";


        /// <summary>
        /// Returned when the error text equals the cancellation message. No report is sent in that
        /// case either.
        /// </summary>
        public const string BodyErrorNoAnswerFromServer = "Не удалось загрузить страницу";


        public const string BodyErrorGetGroupListStudent = "Не удалось получить доступные группы обучения.";


        public const string BodyErrorGetVersionApp = "Не удалось проверить текущую версию приложения, необходимо подключение к интернету.";


        public const string TitleErrorSaveAlert = "Ошибка сохранения";


        public const string ErrorBodyChangeGroup = "Необходимо выбрать группу из списка!";


        //Сообщения при авторизации
        public const string LoginTitleError = "Ошибка входа";


        public const string LoginInvalidDataError = "Вы ввели неправильные входные данные. Пожалуйста, проверьте логин и пароль.";

        public const string LoginNoBackTeacherId = "Для вашей учетной записи не найдено расписание, на данный момент доступа к приложению ограничен.";

        public const string LoginNoAnswerFromServer = "Не удалось получить данные об аккаунте. Попробуйте повторить позже.";

        public const string LoginNoSchedule = "По вашему направлению не нашлось ни одной группы обучения.";

        public const string ErrorIncorrectGroup = "Выберите корректную группу!";


       //Ошибка авторизации
        public const string TitleEmptyAuthData = "Ошибка авторизации";

        /// <summary>
        /// Begins with a space and has no subject, so it reads as the tail of a sentence.
        /// </summary>
        public const string BodyEmptyAuthData= " является обязательным полем!";



    }
}
