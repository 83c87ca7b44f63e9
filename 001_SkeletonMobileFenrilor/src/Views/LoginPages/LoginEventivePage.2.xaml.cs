using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Inputs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Entry = Xamarin.Forms.Entry;

namespace Skeleton.Mobile.Fenrilor.Views.LoginPages
{
    public partial class LoginEventivePage : FenrilorPage
    {
        private Entry userNameEntry;
        private Entry passwordEntry;

        /// <summary>
        /// Builds the page in code; every resource key must exist in Application resources, since
        /// each lookup casts and would throw if missing.
        /// </summary>
        private void InitializeComponent()
        {
            var sv = new ScrollView();
            var sl = new StackLayout();

            var userNameEntryView = new Entry();
            var passwordEntryView = new Entry();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("userNameEntry", userNameEntryView);
            if (userNameEntryView.StyleId == null)
            {
                userNameEntryView.StyleId = "userNameEntry";
            }
            nameScope.RegisterName("passwordEntry", passwordEntryView);
            if (passwordEntryView.StyleId == null)
            {
                passwordEntryView.StyleId = "passwordEntry";
            }
            userNameEntry = userNameEntryView;
            passwordEntry = passwordEntryView;

            Title = Translate("Login_Title");
            BackgroundColor = (Color) Application.Current.Resources["PrimaryBackgroundColor"];

            var logoImage = new Image();
            logoImage.HeightRequest = 100;
            logoImage.Source = ImageSource.FromFile("eventive_logo.png");
            logoImage.Margin = (Thickness) Application.Current.Resources["DefaultMargin"];
            logoImage.VerticalOptions = LayoutOptions.Center;
            sl.Children.Add(logoImage);

            var loginEvenitiveInfoTextLabel = new HyperLinkLabel();
            loginEvenitiveInfoTextLabel.HorizontalTextAlignment = TextAlignment.Center;
            loginEvenitiveInfoTextLabel.SetBinding(Label.TextProperty, "InfoText");
            loginEvenitiveInfoTextLabel.TextColor = (Color) Application.Current.Resources["PrimaryBackgroundTextColor"];
            loginEvenitiveInfoTextLabel.Margin = (Thickness) Application.Current.Resources["DefaultMargin"];
            sl.Children.Add(loginEvenitiveInfoTextLabel);

            var evenivelLoggedIn = new StackLayout();
            evenivelLoggedIn.SetBinding(IsVisibleProperty, "IsEventiveLoggedIn");
            evenivelLoggedIn.Margin = (Thickness) Application.Current.Resources["DefaultMargin"];
            evenivelLoggedIn.Orientation = StackOrientation.Horizontal;
            evenivelLoggedIn.HorizontalOptions = LayoutOptions.FillAndExpand;
            evenivelLoggedIn.VerticalOptions = LayoutOptions.Center;

            var evenivelLoggedInLeft = new StackLayout();
            evenivelLoggedInLeft.Orientation = StackOrientation.Vertical;
            evenivelLoggedInLeft.VerticalOptions = LayoutOptions.Center;

            var eventiveUsername = new Label();
            eventiveUsername.SetBinding(Label.TextProperty, "EventiveUsername");
            eventiveUsername.VerticalTextAlignment = TextAlignment.Center;
            eventiveUsername.HorizontalOptions = LayoutOptions.FillAndExpand;
            eventiveUsername.FontSize = (double) Application.Current.Resources["TitleFontSize"];
            eventiveUsername.TextColor = (Color) Application.Current.Resources["SecondaryBackgroundHighlitedTextColor"];
            evenivelLoggedInLeft.Children.Add(eventiveUsername);

            var eventiveEmail = new Label();
            eventiveEmail.SetBinding(Label.TextProperty, "EventiveEmail");
            eventiveEmail.VerticalTextAlignment = TextAlignment.Center;
            eventiveEmail.HorizontalOptions = LayoutOptions.FillAndExpand;
            eventiveEmail.FontSize = (double) Application.Current.Resources["TitleFontSize"];
            eventiveEmail.TextColor = (Color) Application.Current.Resources["SecondaryBackgroundHighlitedTextColor"];
            evenivelLoggedInLeft.Children.Add(eventiveEmail);

            evenivelLoggedIn.Children.Add(evenivelLoggedInLeft);
            sl.Children.Add(evenivelLoggedIn);

            var loginEvenivelLogoutButton = new Button();
            loginEvenivelLogoutButton.SetBinding(IsVisibleProperty, "IsEventiveLoggedIn");
            loginEvenivelLogoutButton.Text = Translate("LoginEventive_Logout");
            loginEvenivelLogoutButton.TextColor = (Color) Application.Current.Resources["PrimaryTextColor"];
            loginEvenivelLogoutButton.BackgroundColor = (Color) Application.Current.Resources["PrimaryColor"];
            loginEvenivelLogoutButton.VerticalOptions = LayoutOptions.Center;
            loginEvenivelLogoutButton.SetBinding(Button.CommandProperty, "LoginLogoutCommand");
            sl.Children.Add(loginEvenivelLogoutButton);

            var eventiveCredentialsFrame = new Frame();
            eventiveCredentialsFrame.IsVisible = false;
            eventiveCredentialsFrame.Margin = (Thickness) Application.Current.Resources["DefaultMarginHalf"];
            eventiveCredentialsFrame.Padding = (Thickness) Application.Current.Resources["DefaultMargin"];
            eventiveCredentialsFrame.BackgroundColor = (Color) Application.Current.Resources["SecondaryBackgroundColor"];

            var eventiveCredentialsStack = new StackLayout();

            //Grid entry fields
            var userNameGrid = new Grid();
            userNameGrid.Margin = new Thickness(0, (double) Application.Current.Resources["DefaultMarginHalfValue"], 0, 0);
            userNameGrid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

            var gridBGBoxView = new BoxView();
            Grid.SetRow(gridBGBoxView, 0);
            gridBGBoxView.Margin = new Thickness(0);
            gridBGBoxView.HorizontalOptions = LayoutOptions.FillAndExpand;
            gridBGBoxView.VerticalOptions = LayoutOptions.FillAndExpand;
            gridBGBoxView.BackgroundColor = (Color) Application.Current.Resources["SecondaryBackgroundColor"];
            userNameGrid.Children.Add(gridBGBoxView);

            Grid.SetRow(userNameEntryView, 0);
            userNameEntryView.HorizontalOptions = LayoutOptions.FillAndExpand;
            userNameEntryView.VerticalOptions = LayoutOptions.FillAndExpand;
            userNameEntryView.Placeholder = Translate("LoginEventive_Username");
            userNameEntryView.SetBinding(Entry.TextProperty, "Email");
            userNameEntryView.PlaceholderColor = (Color) Application.Current.Resources["SecondaryBackgroundTextColor"];
            userNameEntryView.TextColor = (Color) Application.Current.Resources["SecondaryBackgroundTextColor"];
            userNameEntryView.Keyboard = Keyboard.Email;
            userNameEntryView.ReturnType = ReturnType.Next;
            userNameEntryView.Margin = new OnPlatform<Thickness>
            {
                Platforms =
                {
                    new On
                    {
                        Platform = new List<string> {"iOS"},
                        Value = new Thickness(
                            (double) Application.Current.Resources["DefaultMarginValue"],
                            (double) Application.Current.Resources["DefaultMarginHalfValue"],
                            (double) Application.Current.Resources["DefaultMarginValue"],
                            (double) Application.Current.Resources["DefaultMarginHalfValue"])
                    },
                    new On
                    {
                        Platform = new List<string> {"Android"},
                        Value = new Thickness(
                            (double) Application.Current.Resources["DefaultMarginValue"],
                            (double) Application.Current.Resources["DefaultMarginHalfValue"],
                            (double) Application.Current.Resources["DefaultMarginValue"],
                            0)
                    }
                }
            };
            userNameGrid.Children.Add(userNameEntryView);
            eventiveCredentialsStack.Children.Add(userNameGrid);

            var passwordGrid = new Grid();
            passwordGrid.Margin = new Thickness(
                0,
                (double) Application.Current.Resources["DefaultMarginHalfValue"],
                0,
                (double) Application.Current.Resources["DefaultMarginHalfValue"]);
            passwordGrid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

            var gridBGBoxView2 = new BoxView();
            Grid.SetRow(gridBGBoxView2, 0);
            gridBGBoxView2.Margin = new Thickness(0);
            gridBGBoxView2.HorizontalOptions = LayoutOptions.FillAndExpand;
            gridBGBoxView2.VerticalOptions = LayoutOptions.FillAndExpand;
            gridBGBoxView2.BackgroundColor = (Color) Application.Current.Resources["SecondaryBackgroundColor"];
            passwordGrid.Children.Add(gridBGBoxView2);

            Grid.SetRow(passwordEntryView, 0);
            passwordEntryView.HorizontalOptions = LayoutOptions.FillAndExpand;
            passwordEntryView.VerticalOptions = LayoutOptions.Fill;
            passwordEntryView.Placeholder = Translate("LoginEventive_Password");
            passwordEntryView.SetBinding(Entry.TextProperty, "Password");
            passwordEntryView.PlaceholderColor = (Color) Application.Current.Resources["SecondaryBackgroundTextColor"];
            passwordEntryView.TextColor = (Color) Application.Current.Resources["SecondaryBackgroundTextColor"];
            passwordEntryView.IsPassword = true;
            passwordEntryView.ReturnType = ReturnType.Done;
            passwordEntryView.Margin = new OnPlatform<Thickness>
            {
                Platforms =
                {
                    new On
                    {
                        Platform = new List<string> {"iOS"},
                        Value = new Thickness(
                            (double) Application.Current.Resources["DefaultMarginValue"],
                            (double) Application.Current.Resources["DefaultMarginHalfValue"],
                            (double) Application.Current.Resources["DefaultMarginValue"],
                            (double) Application.Current.Resources["DefaultMarginHalfValue"])
                    },
                    new On
                    {
                        Platform = new List<string> {"Android"},
                        Value = new Thickness(
                            (double) Application.Current.Resources["DefaultMarginValue"],
                            (double) Application.Current.Resources["DefaultMarginHalfValue"],
                            (double) Application.Current.Resources["DefaultMarginValue"],
                            0)
                    }
                }
            };
            passwordGrid.Children.Add(passwordEntryView);
            eventiveCredentialsStack.Children.Add(passwordGrid);

            var loginEvenivebtn = new Button();
            loginEvenivebtn.Text = Translate("LoginEventive_Login");
            loginEvenivebtn.TextColor = (Color) Application.Current.Resources["PrimaryTextColor"];
            loginEvenivebtn.BackgroundColor = (Color) Application.Current.Resources["PrimaryColor"];
            loginEvenivebtn.VerticalOptions = LayoutOptions.Center;
            loginEvenivebtn.SetBinding(Button.CommandProperty, "LoginLogoutCommand");
            eventiveCredentialsStack.Children.Add(loginEvenivebtn);

            eventiveCredentialsFrame.Content = eventiveCredentialsStack;
            sl.Children.Add(eventiveCredentialsFrame);

            var evenivelLoggedIn2Frame = new Frame();
            evenivelLoggedIn2Frame.SetBinding(IsVisibleProperty, "IsNotEventiveLoggedIn");
            evenivelLoggedIn2Frame.Margin = (Thickness) Application.Current.Resources["DefaultMarginHalf"];
            evenivelLoggedIn2Frame.Padding = (Thickness) Application.Current.Resources["DefaultMargin"];
            evenivelLoggedIn2Frame.BackgroundColor = (Color) Application.Current.Resources["SecondaryBackgroundColor"];

            var evenivelLoggedIn2 = new StackLayout();

            var fenrilorTitleLabel = new HyperLinkLabel();
            fenrilorTitleLabel.Text = Translate("LoginEventive_FenrilorTitle");
            fenrilorTitleLabel.TextColor = (Color) Application.Current.Resources["PrimaryBackgroundTextColor"];
            fenrilorTitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            fenrilorTitleLabel.Margin = (Thickness) Application.Current.Resources["DefaultMargin"];
            evenivelLoggedIn2.Children.Add(fenrilorTitleLabel);

            var loginFenrilorButton = new Button();
            loginFenrilorButton.Text = Translate("LoginEventive_LoginFenrilor");
            loginFenrilorButton.TextColor = (Color) Application.Current.Resources["PrimaryTextColor"];
            loginFenrilorButton.BackgroundColor = (Color) Application.Current.Resources["PrimaryColor"];
            loginFenrilorButton.VerticalOptions = LayoutOptions.Center;
            loginFenrilorButton.SetBinding(Button.CommandProperty, "LoginFenrilorCommand");
            evenivelLoggedIn2.Children.Add(loginFenrilorButton);

            evenivelLoggedIn2Frame.Content = evenivelLoggedIn2;
            sl.Children.Add(evenivelLoggedIn2Frame);

            sv.Content = sl;
            Content = sv;
        }

        /// <summary>
        /// Passes null as service provider, so translation relies only on the key.
        /// </summary>
        private static string Translate(string key)
        {
            return (string) ((IMarkupExtension) new TranslateExtension {Text = key}).ProvideValue(null);
        }
    }
}
