/*
 * Builds the page's controls in code: a scrolling stack with logo, bound info text, logged-in
 * details and logout button, a credentials frame, and a Fenrilor login frame, all bound to
 * view-model properties.
 */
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

        private void InitializeComponent()
        {
            var scrollView = new ScrollView();
            var rootLayout = new StackLayout();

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
            rootLayout.Children.Add(logoImage);

            var infoTextLabel = new HyperLinkLabel();
            infoTextLabel.HorizontalTextAlignment = TextAlignment.Center;
            infoTextLabel.SetBinding(Label.TextProperty, "InfoText");
            infoTextLabel.TextColor = (Color) Application.Current.Resources["PrimaryBackgroundTextColor"];
            infoTextLabel.Margin = (Thickness) Application.Current.Resources["DefaultMargin"];
            rootLayout.Children.Add(infoTextLabel);

            var loggedInLayout = new StackLayout();
            loggedInLayout.SetBinding(IsVisibleProperty, "IsEventiveLoggedIn");
            loggedInLayout.Margin = (Thickness) Application.Current.Resources["DefaultMargin"];
            loggedInLayout.Orientation = StackOrientation.Horizontal;
            loggedInLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            loggedInLayout.VerticalOptions = LayoutOptions.Center;

            var loggedInDetails = new StackLayout();
            loggedInDetails.Orientation = StackOrientation.Vertical;
            loggedInDetails.VerticalOptions = LayoutOptions.Center;

            var eventiveUsername = new Label();
            eventiveUsername.SetBinding(Label.TextProperty, "EventiveUsername");
            eventiveUsername.VerticalTextAlignment = TextAlignment.Center;
            eventiveUsername.HorizontalOptions = LayoutOptions.FillAndExpand;
            eventiveUsername.FontSize = (double) Application.Current.Resources["TitleFontSize"];
            eventiveUsername.TextColor = (Color) Application.Current.Resources["SecondaryBackgroundHighlitedTextColor"];
            loggedInDetails.Children.Add(eventiveUsername);

            var eventiveEmail = new Label();
            eventiveEmail.SetBinding(Label.TextProperty, "EventiveEmail");
            eventiveEmail.VerticalTextAlignment = TextAlignment.Center;
            eventiveEmail.HorizontalOptions = LayoutOptions.FillAndExpand;
            eventiveEmail.FontSize = (double) Application.Current.Resources["TitleFontSize"];
            eventiveEmail.TextColor = (Color) Application.Current.Resources["SecondaryBackgroundHighlitedTextColor"];
            loggedInDetails.Children.Add(eventiveEmail);

            loggedInLayout.Children.Add(loggedInDetails);
            rootLayout.Children.Add(loggedInLayout);

            var logoutButton = new Button();
            logoutButton.SetBinding(IsVisibleProperty, "IsEventiveLoggedIn");
            logoutButton.Text = Translate("LoginEventive_Logout");
            logoutButton.TextColor = (Color) Application.Current.Resources["PrimaryTextColor"];
            logoutButton.BackgroundColor = (Color) Application.Current.Resources["PrimaryColor"];
            logoutButton.VerticalOptions = LayoutOptions.Center;
            logoutButton.SetBinding(Button.CommandProperty, "LoginLogoutCommand");
            rootLayout.Children.Add(logoutButton);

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

            var userNameBackground = new BoxView();
            Grid.SetRow(userNameBackground, 0);
            userNameBackground.Margin = new Thickness(0);
            userNameBackground.HorizontalOptions = LayoutOptions.FillAndExpand;
            userNameBackground.VerticalOptions = LayoutOptions.FillAndExpand;
            userNameBackground.BackgroundColor = (Color) Application.Current.Resources["SecondaryBackgroundColor"];
            userNameGrid.Children.Add(userNameBackground);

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

            var passwordBackground = new BoxView();
            Grid.SetRow(passwordBackground, 0);
            passwordBackground.Margin = new Thickness(0);
            passwordBackground.HorizontalOptions = LayoutOptions.FillAndExpand;
            passwordBackground.VerticalOptions = LayoutOptions.FillAndExpand;
            passwordBackground.BackgroundColor = (Color) Application.Current.Resources["SecondaryBackgroundColor"];
            passwordGrid.Children.Add(passwordBackground);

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

            var loginButton = new Button();
            loginButton.Text = Translate("LoginEventive_Login");
            loginButton.TextColor = (Color) Application.Current.Resources["PrimaryTextColor"];
            loginButton.BackgroundColor = (Color) Application.Current.Resources["PrimaryColor"];
            loginButton.VerticalOptions = LayoutOptions.Center;
            loginButton.SetBinding(Button.CommandProperty, "LoginLogoutCommand");
            eventiveCredentialsStack.Children.Add(loginButton);

            eventiveCredentialsFrame.Content = eventiveCredentialsStack;
            rootLayout.Children.Add(eventiveCredentialsFrame);

            var fenrilorLoginFrame = new Frame();
            fenrilorLoginFrame.SetBinding(IsVisibleProperty, "IsNotEventiveLoggedIn");
            fenrilorLoginFrame.Margin = (Thickness) Application.Current.Resources["DefaultMarginHalf"];
            fenrilorLoginFrame.Padding = (Thickness) Application.Current.Resources["DefaultMargin"];
            fenrilorLoginFrame.BackgroundColor = (Color) Application.Current.Resources["SecondaryBackgroundColor"];

            var fenrilorLoginStack = new StackLayout();

            var fenrilorTitleLabel = new HyperLinkLabel();
            fenrilorTitleLabel.Text = Translate("LoginEventive_FenrilorTitle");
            fenrilorTitleLabel.TextColor = (Color) Application.Current.Resources["PrimaryBackgroundTextColor"];
            fenrilorTitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            fenrilorTitleLabel.Margin = (Thickness) Application.Current.Resources["DefaultMargin"];
            fenrilorLoginStack.Children.Add(fenrilorTitleLabel);

            var loginFenrilorButton = new Button();
            loginFenrilorButton.Text = Translate("LoginEventive_LoginFenrilor");
            loginFenrilorButton.TextColor = (Color) Application.Current.Resources["PrimaryTextColor"];
            loginFenrilorButton.BackgroundColor = (Color) Application.Current.Resources["PrimaryColor"];
            loginFenrilorButton.VerticalOptions = LayoutOptions.Center;
            loginFenrilorButton.SetBinding(Button.CommandProperty, "LoginFenrilorCommand");
            fenrilorLoginStack.Children.Add(loginFenrilorButton);

            fenrilorLoginFrame.Content = fenrilorLoginStack;
            rootLayout.Children.Add(fenrilorLoginFrame);

            scrollView.Content = rootLayout;
            Content = scrollView;
        }

        private static string Translate(string key)
        {
            // Resolves the key through TranslateExtension, passing a null service provider.
            return (string) ((IMarkupExtension) new TranslateExtension {Text = key}).ProvideValue(null);
        }
    }
}
