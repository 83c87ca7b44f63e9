/*
 * A single detail row under an accreditation group. It holds the barcode, the preformatted
 * validity text and whether the bar code is shown, all fixed at construction.
 */
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    class AccreditationQRItemViewModel : ViewModel
    {
        private string barcode;

        public AccreditationQRItemViewModel(string barcode, FormattedString validity, bool showAccreditationBarCode)
        {
            this.barcode = barcode;
            this.ValidityFormatted = validity;
            this.ShowAccreditationBarCode = showAccreditationBarCode;
        }

        public string Barcode
        {
            get
            {
                // A null or empty barcode is replaced by the string 00, so the row always has a
                // value to show.
                if (!string.IsNullOrEmpty(barcode))
                    return barcode;
                else
                    return "00";
            }
        }
        public FormattedString ValidityFormatted { get; }
        public bool ShowAccreditationBarCode { get; }
    }
}
