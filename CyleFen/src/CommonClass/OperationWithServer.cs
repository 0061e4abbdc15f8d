using CyleFen.Constants;
using CyleFen.Models.Dto.Response;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Application = Xamarin.Forms.Application;

namespace CyleFen.CommonClass
{
    /// <summary>
    /// HTTP helpers that all share SavingData.Client.
    /// </summary>
    public class OperationWithServer
    {
        /// <summary>
        /// Получение ответа от сервера
        /// </summary>
        public static async Task<string> SendRequest<T>(T data, string url = null)
        {
            //Serilaze to json
            var Json = JsonConvert.SerializeObject(data, Formatting.Indented);


            //Encoding body in UTF-8 => string
            var content = new StringContent(Json);
            // The status code is not checked; an error body is returned like a normal answer.
            var result = await SavingData.Client.PostAsync(

            url ?? Url.RequestUrl, content);


            //Return string body as answer from server
            return await result.Content.ReadAsStringAsync();
        }


        /// <summary>
        /// Метод добавления extrenal параметров POST запроса
        /// </summary>
        /// <returns></returns>
        public static async Task<string> SendRequestDictionary(Dictionary<string, string> data) 
        {
            // The schedule host takes form fields, not JSON.
            var content = new FormUrlEncodedContent(data);

            var response = await SavingData.Client.PostAsync(
             Url.RequestSchedule, content);

            return Regex.Replace(await response.Content.ReadAsStringAsync(), @"\\u([\da-f]{4})",

                        m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        }


        /// <summary>
        /// Отправляет информацию об ошибке
        /// </summary>
        public static async void SendRequestError(string str)
        {

            //Serilaze to json
            var Json = JsonConvert.SerializeObject(new SendErrorResponseDto()
            {
                AuthorizationData = new AuthorizationData
                {
                    Login = SavingData.Login,
                    Password = SavingData.Password
                },

                Method = NameServerMethod.Error,

                TextError = str
            }, Formatting.Indented);


            //Encoding body in UTF-8 => string
            var content = new StringContent(Json);

            // The reply is ignored. A report that can't be sent is dropped: as async void, an
            // exception here would reach no caller and end the app.
            try
            {
                await SavingData.Client.PostAsync(
    
                Url.RequestUrl, content);
            }
            catch (Exception)
            {
            }

        }
    }
}
