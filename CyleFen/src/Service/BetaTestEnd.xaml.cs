/*
 * Builds a page without a navigation bar that pops the navigation stack to its root and shows a
 * fixed Russian message asking the user to update the app.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyleFen.Service
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BetaTestEnd : ContentPage
    {
        public BetaTestEnd()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Not awaited, so the constructor goes on while this pop runs.
            Navigation.PopToRootAsync();

            // Navigation belongs to the main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopToRootAsync();
            });

            // LabelText exists only after InitializeComponent has run.
            LabelText.Text = "Обновите \"Учебный портал\" до новой версии, чтобы продолжить пользоваться приложением.";
        }
    }
}
