using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// One accreditation with its holder, validity and code; the code is drawn as the barcode the
    /// festival configures, or given as text only.
    /// </summary>
    internal class AccreditationDetailViewModel : ViewModel
    {
        private readonly Badge model;
        private string festivalName;
        private BadgeBarCodeType codeType = BadgeBarCodeType.None;

        public AccreditationDetailViewModel(Badge model, string validity)
        {
            this.model = model;
            Validity = validity;

            LoadData();
        }

        /// <summary>
        /// Not awaited by the constructor; the festival name and the barcode appear once the
        /// configuration is read.
        /// </summary>
        private async void LoadData()
        {
            var configuration = await DataManager.GetConfiguration();
            FestivalName = configuration.FestivalName;
            CodeType = configuration.AccreditationBarCodeType;
        }

        public string Type => model.Type;

        public string Validity { get; }

        public string FestivalName
        {
            get { return festivalName; }
            private set
            {
                festivalName = value;
                OnPropertyChanged(nameof(FestivalName));
            }
        }

        public byte[] PersonPhoto => UserManager.Instance.CurrentUser?.Photo;

        public string UserName => UserManager.Instance.CurrentUser?.DisplayName;

        public string Barcode => model.Barcode;

        public bool ShowCode => !string.IsNullOrEmpty(model.Barcode);

        public bool NotShowCode => !ShowCode;

        public BadgeBarCodeType CodeType
        {
            get { return codeType; }
            private set
            {
                codeType = value;
                OnPropertyChanged(nameof(CodeType));
                OnPropertyChanged(nameof(ShowAccreditationBarCode));
                OnPropertyChanged(nameof(CodeFontSize));
            }
        }

        public bool ShowAccreditationBarCode => CodeType != BadgeBarCodeType.None;

        /// <summary>
        /// Under a barcode the code is a caption; alone it is shown large.
        /// </summary>
        public double CodeFontSize => ShowAccreditationBarCode
            ? (double)Application.Current.Resources["DefaultFontSize"]
            : (double)Application.Current.Resources["LargerTitleFontSize"];

        public string InvalidCodeText => "AccreditationDetail_NoCode".LocalizeResx();

        public string Note => "AccreditationItem_Stage".LocalizeResx() + model.Stage;

        public bool ShowNote => !string.IsNullOrEmpty(model.Stage);
    }
}
