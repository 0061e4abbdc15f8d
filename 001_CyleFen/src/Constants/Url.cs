namespace CyleFen.Constants
{
    /// <summary>
    /// Server and link targets; the schedule host differs from the main API host.
    /// </summary>
    public class Url
    {
        
        /// <summary>
        /// Url основного сервера
        /// </summary>
        public const string RequestUrl = "https://open.university.example/api-mobile.php";


        /// <summary>
        /// Сервер для получения информации о группах
        /// </summary>
        public const string RequestSchedule = "https://university.example/wp-admin/admin-ajax.php";


        /// <summary>
        /// Контакты из Url
        /// </summary>
        public const string UrlContacts = "https://university.example/contacts/";
        

        public const string UrlEmail = "support@mobileapp.example";


        /// <summary>
        /// Форма обратной связи
        /// </summary>
        public const string UrlFeedback = "https://forms.yandex.ru/u/YOUR_FORM_ID/";


        /// <summary>
        /// Официальный сайт
        /// </summary>
        public const string OfficialSite = "https://university.example/";


        public const string Vkgroup = "https://vk.com/university_example";


        public const string Insagram = "https://www.instagram.com/university_example/";


        public const string Youtube = "https://www.youtube.com/channel/YOUR_CHANNEL_ID";


        public const string Facebook = "https://www.facebook.com/university_example";
    }
}
