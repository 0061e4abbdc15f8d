/*
 * Restores a saved session at startup: if stored properties hold a login, the encrypted
 * credentials are decrypted and the user's type and names are copied into SavingData before Main
 * opens; otherwise Register opens. The lifecycle hooks keep SavingData.ProgramIsLive set while the
 * app is in the foreground.
 */
using System;
using CyleFen.CommonClass;
using CyleFen.Constants;
using CyleFen.Service;
using Xamarin.Forms;

namespace CyleFen
{
    public partial class App : Application
    {
        public App() {
            InitializeComponent();
            new Xamarin.CommunityToolkit.Initializer.XCTInitCaller().CallInit();
            // Forces the light theme whatever the device setting.
            Current.UserAppTheme = OSAppTheme.Light;
        }

        protected override void OnStart()
        {
            SavingData.ProgramIsLive = true;

            // Called before either DecryptString call below.
            DataEncryption.CreateKey();

            // Only the "login" key decides the path; the other keys are read by indexer and throw
            // if absent.
            if (Application.Current.Properties.TryGetValue("login", out var s))
            {
                SavingData.Login = DataEncryption.DecryptString(SavingData.KeyEncrypt, Convert.ToString(Application.Current.Properties["login"]));
                SavingData.Password = DataEncryption.DecryptString(SavingData.KeyEncrypt, Convert.ToString(Application.Current.Properties["password"]));
                // Unboxing cast: the stored value must be this enum or its underlying type.
                SavingData.UserType = (Enums.UserType)Application.Current.Properties["userType"];
                SavingData.Name = Convert.ToString(Application.Current.Properties["Name_student"]);
                SavingData.LastName = Convert.ToString(Application.Current.Properties["LastName_student"]);
                MainPage = new NavigationPage(new Main())
                { BarBackgroundColor = Color.FromHex(AppSettings.DefaultBarBackgroundColor) };
            }
            else
            {
                MainPage = new NavigationPage(new Register())
                { BarBackgroundColor = Color.FromHex(AppSettings.DefaultBarBackgroundColor) };
            }
        }
        protected override void OnSleep()
        {
            // Handle when your app sleeps
            SavingData.ProgramIsLive = false;
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            SavingData.ProgramIsLive = true;
        }

    }
}
