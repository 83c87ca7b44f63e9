/*
 * Launcher activity that prepares the app before MainActivity. It sets Device.Instance, waits for
 * the database to initialize, then starts MainActivity with a copy of its own launch extras. That
 * copy is how ObjectId, EventType and MessageType from a notification tap reach MainActivity.
 * NoHistory keeps this activity out of the back stack.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.PM;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using System.Reflection;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Device.Droid;

namespace Skeleton.Mobile.Fenrilor.Droid
{
    [Activity(
        MainLauncher = true,
        NoHistory = true,
        Theme = "@style/Theme.Splash",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreen : Activity
    {
        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            //Inicializacia Device
            Framework.Device.Device.Instance = new Framework.Device.Droid.Device(this, Assembly.GetExecutingAssembly());

            // inicializuj databazu po spusteni aplikacie
            await Database.InitializeDatabase();

            var intent = new Intent(this, typeof(MainActivity));

            intent.PutExtras(Intent);

            StartActivity(intent);
        }
    }
}
