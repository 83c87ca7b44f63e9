/*
 * Drives the app's internal login and settings view models by reflection against the stub server,
 * checking sign-in rules and push registration that the screen tests cannot reach. Each test first
 * gets a fresh database and an empty dialog queue from the constructor. It then creates a view
 * model by its type name, sets its properties and fires its commands through the reflection
 * helpers. Finally it checks the view model, the UserManager state, the dialogs left open or the
 * files the server stored.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Fenrilor.Tests.Server;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Host.Phone;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// Under the screen: the app's own sign-in and settings view models (internal to the app, so made and
    /// called by name) against stubs/Server, for what the screen can't reach.
    /// </summary>
    public class SignInRuleTests
    {
        private const string Jana = "jana.novakova@example.org";

        public SignInRuleTests()
        {
            // Reads the fixture's address only so its getter runs before the database is set up;
            // the value itself is discarded.
            _ = ServerFixture.Address;
            Database.InitializeDatabase().GetAwaiter().GetResult();
            // Answers every dialog left open by an earlier test, so each test starts with
            // Dialogs.Open empty and its Single() checks see only its own dialog.
            while (Dialogs.Open.Count > 0)
            {
                Dialogs.Answer(-1);
            }
        }

        /// <summary>
        /// The host's dialog service is cast to the test Dialogs type, so a host with any other
        /// implementation throws here.
        /// </summary>
        private static Dialogs Dialogs => (Dialogs)TestHost.Device.Dialogs;

        /// <summary>
        /// The type name is prefixed with the view models namespace, so
        /// "LoginViewModels.LoginFenrilorViewModel" names a nested namespace. GetType throws if the
        /// name is wrong, and CreateInstance is told to accept a non-public constructor.
        /// </summary>
        private static object New(string type) =>
            Activator.CreateInstance(typeof(Skeleton.Mobile.Fenrilor.App).Assembly.GetType("Skeleton.Mobile.Fenrilor.ViewModels." + type, true), true);

        /// <summary>
        /// GetProperty returns null for an unknown name, so a misspelt property fails here with a
        /// NullReferenceException rather than an assertion.
        /// </summary>
        private static object Get(object item, string name) => item.GetType().GetProperty(name).GetValue(item);

        private static void Set(object item, string name, object value) => item.GetType().GetProperty(name).SetValue(item, value);

        /// <summary>
        /// Taps a command's button and waits until its action has run.
        /// </summary>
        private static async Task Tap(object viewModel, string command)
        {
            // The loop below only waits while the command reports it cannot execute; if it can
            // execute again at once, Tap returns at once.
            var safety = (ICommand)Get(viewModel, command);
            safety.Execute(null);
            while (!safety.CanExecute(null))
            {
                await Task.Delay(50);
            }
        }

        private static async Task Until(Func<bool> condition)
        {
            // Polls up to 200 times at 50 ms, about ten seconds, then asserts the condition once
            // more so a timeout fails the test.
            for (int i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(condition());
        }

        [Fact]
        public async Task SignInCodeTheSignInPageNeverGaveIsRefusedWithTheLoginDialog()
        {
            await UserManager.Instance.Logout();
            object viewModel = New("LoginViewModels.LoginFenrilorViewModel");

            // FenrilorLogin is invoked by name with the query string the app would get back, and
            // its result is awaited as a Task<bool>.
            Assert.False(await (Task<bool>)viewModel.GetType().GetMethod("FenrilorLogin").Invoke(viewModel, new object[] { "?code=0123456789abcdef" }));
            Assert.False(UserManager.Instance.IsLoggedIn);
            PendingDialog dialog = Dialogs.Open.Single();
            Assert.Equal(("Sign-in error", "Signing in failed. Try again."), (dialog.Title, dialog.Message));
        }

        [Fact]
        public async Task EventiveSignInWithPasswordShowsTheUserAndSignsOut()
        {
            await new EventiveManager().Logout();
            object viewModel = New("LoginViewModels.LoginEventiveViewModel");

            Set(viewModel, "Password", "lighthouse");
            await Tap(viewModel, "LoginLogoutCommand");
            // Signing in with a password but no e-mail is refused with a dialog, which is answered
            // so the later Assert.Empty holds.
            Assert.False((bool)Get(viewModel, "IsEventiveLoggedIn"));
            Assert.Equal("The e-mail or password is not correct.", Dialogs.Open.Single().Message);
            Dialogs.Answer(0);

            Set(viewModel, "Email", Jana);
            await Tap(viewModel, "LoginLogoutCommand");
            Assert.Empty(Dialogs.Open);
            // After a successful sign-in the view model shows the account's name and e-mail and no
            // longer holds the password.
            Assert.Equal(("Jana Nováková", Jana, null), ((string)Get(viewModel, "EventiveUsername"), (string)Get(viewModel, "EventiveEmail"), (string)Get(viewModel, "Password")));

            // The same command signs out when a user is signed in.
            await Tap(viewModel, "LoginLogoutCommand");
            Assert.False((bool)Get(viewModel, "IsEventiveLoggedIn"));
            Assert.True((bool)Get(viewModel, "IsNotEventiveLoggedIn"));
        }

        [Fact]
        public async Task EventiveThroughAnUnknownFenrilorTokenShowsTheServicesMessage()
        {
            await new EventiveManager().Logout();
            object viewModel = New("LoginViewModels.LoginEventiveViaFenrilorViewModel");

            Assert.False(await (Task<bool>)viewModel.GetType().GetMethod("FenrilorLogin").Invoke(viewModel, new object[] { "?token=at-unknown" }));
            Assert.False(UserManager.Instance.IsEventiveLoggedIn);
            Assert.Equal("The sign-in token is not valid.", Dialogs.Open.Single().Message);
        }

        [Fact]
        public async Task PushNewsOffAndOnUnregistersAndRegistersTheDevice()
        {
            // Searches every .txt file the server stored under devices for this push token.
            bool Registered() => Directory.GetFiles(Path.Combine(ServerFixture.Store, "devices"), "*.txt", SearchOption.AllDirectories)
                .Any(x => File.ReadAllText(x).Contains("DeviceID: push-token-13"));
            SettingsManager.Instance.SavePushNotificationsNews(true);
            // As Firebase does on the phone: the device's push token is handed to the app.
            await UserManager.Instance.RegisterDevice("push-token-13", CancellationToken.None);
            Assert.True(Registered());

            object viewModel = New("SettingsViewModel");
            var choices = (IList)Get(viewModel, "PushNotificationNews");
            // The second choice turns news off; the setter does not finish the server call itself,
            // so the test polls with Until.
            Set(viewModel, "SelectedPushNotificationNews", choices[1]);
            await Until(() => !Registered());
            Assert.False(SettingsManager.Instance.LoadPushNotificationNews());

            Set(viewModel, "SelectedPushNotificationNews", choices[0]);
            await Until(Registered);
            Assert.True(SettingsManager.Instance.LoadPushNotificationNews());
        }
    }
}
