using System;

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
        public static readonly string RequestUrl = Server("https://open.university.example/api-mobile.php");


        /// <summary>
        /// Сервер для получения информации о группах
        /// </summary>
        public static readonly string RequestSchedule = Server("https://university.example/wp-admin/admin-ajax.php");


        /// <summary>
        /// Контакты из Url
        /// </summary>
        public static readonly string UrlContacts = Server("https://university.example/contacts/");
        

        /// <summary>
        /// Схема и хост из переменной окружения CYLEFEN_SERVER (например http://127.0.0.1:5080)
        /// заменяют схему и хост адреса, путь остаётся; без неё адрес не меняется
        /// </summary>
        private static string Server(string url)
        {
            var server = Environment.GetEnvironmentVariable("CYLEFEN_SERVER");
            return string.IsNullOrWhiteSpace(server) ? url : server.TrimEnd('/') + new Uri(url).AbsolutePath;
        }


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


        public const string Instagram = "https://www.instagram.com/university_example/";


        public const string Youtube = "https://www.youtube.com/channel/YOUR_CHANNEL_ID";


        public const string Facebook = "https://www.facebook.com/university_example";
    }
}
