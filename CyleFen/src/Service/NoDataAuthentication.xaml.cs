/*
 * Loads a contacts web page, turns each HTML block marked itemprop="contact" into an
 * InfoAboutUniversityResponseDto and shows the list in DataOpen, leaving out a fixed set of
 * titles. Tapping the Vivod element copies a fixed support address to the clipboard and shows a
 * toast. Any failure during loading or parsing is reported through CommonMethods.SendErrorMessage
 * and then shown to the user in an alert.
 */
using CyleFen.CommonClass;
using CyleFen.Constants;
using CyleFen.Dto;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyleFen.Service
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoDataAuthentication : ContentPage
    {
        public NoDataAuthentication()
        {
            InitializeComponent();
            // GetHtmlCode is async void, so the constructor does not wait for it; the page appears
            // with the loading indicator while the download runs, and its exceptions are handled
            // inside it.
            GetHtmlCode();
            var copy = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            copy.Tapped += async (s, e) =>
            {
                await Clipboard.SetTextAsync("support@app.example");
                await this.DisplayToastAsync("Почта скопирована", 3000);
            };
            Vivod.GestureRecognizers.Add(copy);
        }
        private async void GetHtmlCode()
        {
            var data = new List<InfoAboutUniversityResponseDto>();
            try
            {
                // ConfigureAwait(true) resumes on the captured context, which is needed because
                // the code after it sets ItemsSource and IsVisible on page controls.
                var output = await SavingData.Client.GetStringAsync(Url.UrlContacts).ConfigureAwait(true);
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(output);
                // The attribute value must equal "contact" exactly; a missing attribute defaults
                // to "" and is skipped.
                var titleHtmlNodes = doc.DocumentNode.Descendants("div").Where(node => node.GetAttributeValue("itemprop", "").Equals("contact")).ToList();

                foreach (var nameHtmlNode in titleHtmlNodes)
                {
                    // Each field takes the first descendant with the matching tag and itemprop,
                    // trimmed of CR, LF and tab only, so "\n  Dean\n" becomes "  Dean"; if there
                    // is no such element the field is "".
                    var title = nameHtmlNode.Descendants("p").FirstOrDefault(node => node.GetAttributeValue("itemprop", "").Equals("title")) != null ? nameHtmlNode.Descendants("p").FirstOrDefault(node => node.GetAttributeValue("itemprop", "").Equals("title"))?.InnerText.Trim('\r', '\n', '\t') : "";
                    var name = nameHtmlNode.Descendants("div").FirstOrDefault(node => node.GetAttributeValue("itemprop", "").Equals("name")) != null ? nameHtmlNode.Descendants("div").FirstOrDefault(node => node.GetAttributeValue("itemprop", "").Equals("name"))?.InnerText.Trim('\r', '\n', '\t') : "";
                    var address = nameHtmlNode.Descendants("div").FirstOrDefault(node => node.GetAttributeValue("itemprop", "").Equals("address")) != null ? nameHtmlNode.Descendants("div").FirstOrDefault(node => node.GetAttributeValue("itemprop", "").Equals("address"))?.InnerText.Trim('\r', '\n', '\t') : "";
                    var email = nameHtmlNode.Descendants("a").FirstOrDefault(node => node.GetAttributeValue("itemprop", "").Equals("email")) != null ? nameHtmlNode.Descendants("a").FirstOrDefault(node => node.GetAttributeValue("itemprop", "").Equals("email"))?.InnerText.Trim('\r', '\n', '\t') : "";
                    var phone = nameHtmlNode.Descendants("div").FirstOrDefault(node => node.GetAttributeValue("itemprop", "").Equals("phone")) != null ? nameHtmlNode.Descendants("div").FirstOrDefault(node => node.GetAttributeValue("itemprop", "").Equals("phone"))?.InnerText.Trim('\r', '\n', '\t') : "";
                    // Exact string comparison, so a title with extra spaces or different casing is
                    // still added.
                    if (title != "Институт Примеров" && title != "Касса Института Примеров" && title != "Библиотека" && title != "Ректор" && title != "Бухгалтерия Института Примеров")
                    {
                        data.Add(new InfoAboutUniversityResponseDto()
                        {
                            title = title,
                            name = name,
                            address = address,
                            email = email,
                            phone = phone,
                        });
                    }
                }
                // If an exception is thrown before this point, the indicator stays visible and
                // only the alert is shown.
                DataOpen.ItemsSource = data;
                DataLoadingIndicator.IsVisible = false;
            }
            catch (Exception ex)
            {
                string str = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(GetHtmlCode)}: {ex.Message}");
                await DisplayAlert("Произошла ошибка", str, "Ок");
            }
        }
    }
}
