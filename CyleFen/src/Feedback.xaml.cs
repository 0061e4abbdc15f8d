/*
 * Gives users three ways to contact the developers: a chat page opened with the first developer
 * id, an external feedback form opened through the system launcher, and a single tap on Vivod that
 * copies a contact email address to the clipboard and then shows a toast.
 */
using CyleFen.Constants;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyleFen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Feedback : ContentPage
    {
        public Feedback()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates Vivod.
            CopyEmail();
        }

        private async void OpenChatWithAdmin(object sender, EventArgs e)
        {
            // First throws if DeveloperIdList is empty.
            await Navigation.PushAsync(new SelectedTeacher(AppSettings.DeveloperIdList.First(), "Разработчики приложения", false));
        }
        private async void OpenFeedBack(object sender, EventArgs e)
        {
            await Launcher.OpenAsync(new Uri("https://forms.yandex.ru/u/000000000000000000000000/"));
        }
        private void CopyEmail()
        {
            var g = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The toast appears only after the clipboard write has completed and stays for 3000
            // ms.
            g.Tapped += async (s, e) =>
            {
                await Clipboard.SetTextAsync("help@feedback-app.example");
                await this.DisplayToastAsync("Почта скопирована", 3000);
            };
            Vivod.GestureRecognizers.Add(g);
        }
    }
}
