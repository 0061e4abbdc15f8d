/*
 * Shared helpers for pages. TextEdit cleans server message text of bracket tags and the &quot;
 * entity. GetDayOfWeek turns a weekday number string into a Russian day name. SendErrorMessage
 * picks the error body to show the user, and sends an error report to the server only when the
 * device is online and the error is not a cancellation.
 */
using CyleFen.Constants;
using Newtonsoft.Json;
using System;
using System.Text.RegularExpressions;
using Xamarin.Essentials;

namespace CyleFen.CommonClass
{
    public class CommonMethods
    {
        /// <summary>
        /// Редактирует текст сообщения
        /// </summary>
        public static string TextEdit(string messageText)
        {
            // Runs first so line breaks count as spaces. The final double-space Replace makes a
            // single pass, so three spaces shrink to two, not one. A null messageText throws here.
            messageText = messageText.Replace("\n", " ");
            // Strips the tag words quote, header and footer inside brackets, so the same words in
            // the text stay; the now-empty brackets "[]" are removed next.
            var pattern = @"(?<=\[)/?(quote|header|footer)(?=\])";
            // Example: "[quote]hi[/quote]" becomes "[]hi[]", and then "hi".
            return Regex.Replace(messageText, pattern, string.Empty).Replace("[]", "")
                .Replace("&quot;", "\"").Replace("  ", " ");
        }

        public static string GetDayOfWeek(string weekday)
        {
            // "1" is Monday and "7" is Sunday. Any other value, including null or "0", returns an
            // empty string.
            switch (weekday)
            {
                case "1":
                    return "Понедельник";

                case "2":
                    return "Вторник";

                case "3":
                    return "Среда";

                case "4":
                    return "Четверг";

                case "5":
                    return "Пятница";

                case "6":
                    return "Суббота";

                case "7":
                    return "Воскресенье";

                default: return "";

            }
        }


        public static string SendErrorMessage(string errorMessage)
        {
            if (Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
            {
                return ErrorMessage.BodyErrorNoInternet;
            }
            else
            {
                // Exact match on the message text of a cancelled operation, such as an HttpClient
                // timeout. Any other wording falls through to the report branch.
                if (errorMessage == "The operation was canceled.")
                {
                    return ErrorMessage.BodyErrorNoAnswerFromServer;
                }
                else
                {
                    // Not awaited, since the method is async void: the report runs in the
                    // background and the default body returns at once.
                    OperationWithServer.SendRequestError(errorMessage);


                    return ErrorMessage.DefaultBodyError;
                }
            }
        }
    }
}
