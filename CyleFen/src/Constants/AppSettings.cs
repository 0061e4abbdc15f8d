using System;
using System.Collections.Generic;

namespace CyleFen.Constants
{
    public class AppSettings
    {
        /// <summary>
        /// id модераторов
        /// </summary>
        public static readonly List<string> DeveloperIdList = new List<string>
        {
            "42095",
            "33157",
        };

        /// <summary>
        /// Версия приложения
        /// </summary>
        public const string Version = "1.0.8";


        /// <summary>
        /// Текст о том, что такое приложение
        /// </summary>
        public const string TextAboutProgram =
            "Мой ВУЗ - мобильное приложение, предназначенное для сопровождения учебного процесса в университете." +
            "С его помощью вы можете получать актуальную информацию о расписании и успеваемости, а также общаться с преподавателями в специальном разделе \"Чат\".";


        /// <summary>
        /// Текст о разработке
        /// </summary>
        public const string TextDevelopmentProgram = "Приложение находится на этапе разработки и постоянно дополняется новым функционалом. " +
                                                      "Информацию для связи с разработчиками для предложений и пожеланий по развитию приложения " +
                                                      "представлены в разделе \"Обратная связь\".";

        /// <summary>
        /// Сообщение от переходе на новую версию приложения
        /// </summary>
        public const string AlertUpdateProgram = "Обновите \"Мой ВУЗ\" до новой версии, чтобы продолжить пользоваться приложением.";

        /// <summary>
        /// Сообщение в случае если группа не определена
        /// </summary>
        public const string AlertManyGroups = "По вашему направлению обучения нашлось несколько групп. Выберите одну из групп и нажмите кнопку \"Продолжить\" ";

        /// <summary>
        /// Сообщение о сохранении выбранной группы
        /// </summary>
        public const string AlertSaveNewGroup = "Ваша выбранная группа была сохранена.";

        /// <summary>
        /// Текст в сообщении о выходе из аккаунта
        /// </summary>
        public const string ExitBody = "Вы действительно хотите выйти из аккаунта?";

        /// <summary>
        /// Цвет topBar по умолчанию
        /// </summary>
        public const string DefaultBarBackgroundColor = "269e29";

        /// <summary>
        /// текст перед версией сообщения о версии приложения
        /// </summary>
        public const string AlertVersion = "версия приложения: ";

        /// <summary>
        /// Заголовок раздела о разработчиках
        /// </summary>
        public const string NameofDeveloper = "Разработчики приложения";

        /// <summary>
        /// Сообщение о копировании почты
        /// </summary>
        public const string EmailCopy = "Почта скопирована";

        /// <summary>
        /// Сообщение об обновлении расписания
        /// </summary>
        public const string ScheduleWasUpdate = "Расписание было обновлено.";

        /// <summary>
        /// Заголовок уведомления
        /// </summary>
        public const string TitleNotification = "Уведомление";

        /// <summary>
        /// Сообщение о новом сообщении
        /// </summary>
        public const string AlertNewMessage = "У вас новое сообщение!";

        /// <summary>
        /// Short button and dialog labels shared across screens.
        /// </summary>
        public const string Exit = "Выход";

        public const string Yes = "Да";

        public const string No = "Нет";

        public const string Ok = "Ок";

    }
}
