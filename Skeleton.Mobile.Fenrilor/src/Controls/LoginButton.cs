/*
 * A cross-platform login view that carries three bindable callback commands: one for a successful
 * social login result, one for an error message and one for cancellation. The view holds these
 * commands but runs none of them itself.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Controls
{
    public class LoginButton : View
    {
        /// <summary>
        /// All three callback properties default to null, so code that executes them must allow for
        /// a command that was never set.
        /// </summary>
        public static readonly BindableProperty OnSuccessProperty =
			BindableProperty.Create(
				propertyName: nameof(OnSuccess),
				returnType: typeof(Command<SocialLoginResult>),
				declaringType: typeof(LoginButton),
				defaultValue: default(Command),
				BindingMode.OneWay);

        public static readonly BindableProperty OnErrorProperty =
			BindableProperty.Create(
				propertyName: nameof(OnError),
				returnType: typeof(Command<string>),
				declaringType: typeof(LoginButton),
				defaultValue: default(Command),
				BindingMode.OneWay);
        
        public static readonly BindableProperty OnCancelProperty =
            BindableProperty.Create(
                propertyName: nameof(OnCancel),
                returnType: typeof(Command),
                declaringType: typeof(LoginButton),
                defaultValue: default(Command),
                BindingMode.OneWay);

        public Command<SocialLoginResult> OnSuccess
		{
			get { return (Command<SocialLoginResult>)GetValue(OnSuccessProperty); }
			set { SetValue(OnSuccessProperty, value); }
		}

		public Command<string> OnError
		{
			get { return (Command<string>)GetValue(OnErrorProperty); }
			set { SetValue(OnErrorProperty, value); }
		}
		
        public Command OnCancel
		{
			get { return (Command)GetValue(OnCancelProperty); }
			set { SetValue(OnCancelProperty, value); }
		}
    }
}
