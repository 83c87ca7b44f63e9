/*
 * Loads the sample festival, signs in and opens the accreditation detail page on the UI thread to
 * read its element tree. The barcode view must show the badge code in the festival's format, next
 * to a photo coming from a stream. A second test checks BarcodeTypeConverter's mapping from the
 * badge's code type to a ZXing format, with None falling back to QR code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fenrilor.Tests.Server;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Converters;
using Skeleton.Mobile.Fenrilor.Host;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Controls.Forms.Inputs;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// Under the screen: what the accreditation's page draws and the text screen doesn't show, the barcode
    /// and the photo; the code type as the barcode view's format.
    /// </summary>
    public class AccreditationRuleTests
    {
        /// <summary>
        /// Walks the tree depth first, each element before its logical children, by recursion
        /// through LogicalChildren.
        /// </summary>
        private static IEnumerable<Element> Elements(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Elements));

        [Fact]
        public async Task AccreditationDetailDrawsTheCodeAsTheFestivalsBarcodeBesideThePhoto()
        {
            await ServerFixture.LoadFestival();
            // Badges are read only after a successful sign-in.
            Assert.True((await ServerCallTests.SignInWithSignInPage()).LoginSuccess);
            Badge badge = (await new BadgeManager().GetBadges()).First();

            var done = new TaskCompletionSource<List<Element>>();
            // The page is built and read on the UI thread. The TaskCompletionSource carries the
            // element list or the exception back to the test, and without SetException a failure
            // would leave the await below waiting forever.
            Program.Ui.Post(async _ =>
            {
                try
                {
                    // An App is made only when the current application is not already one, so
                    // repeated runs reuse it.
                    if (!(Application.Current is Skeleton.Mobile.Fenrilor.App))
                    {
                        new Skeleton.Mobile.Fenrilor.App();
                    }
                    var page = new AccreditationDetailPage(badge, "validity");
                    // The festival's code type comes with the configuration, after the page is made.
                    for (int i = 0; i < 100 && !Elements(page).OfType<ZXingBarcodeImageView>().Single().IsVisible; i++)
                    {
                        // At most 100 waits of 50 ms, about five seconds; if the barcode is still
                        // hidden the list is taken anyway and the visibility assertion fails.
                        await Task.Delay(50);
                    }
                    // The tree is copied into a list while still on the UI thread.
                    done.SetResult(Elements(page).ToList());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            List<Element> elements = await done.Task;

            ZXingBarcodeImageView barcode = elements.OfType<ZXingBarcodeImageView>().Single();
            Assert.True(barcode.IsVisible);
            Assert.Equal(BarcodeFormat.QR_CODE, barcode.BarcodeFormat);
            // The value is the first badge's code, as listed for the signed-in guest.
            Assert.Equal("FEN-7001-JN", barcode.BarcodeValue);
            Assert.NotNull(barcode.Source);
            // The signed-in guest's photo, not the placeholder picture.
            Assert.IsType<StreamImageSource>(elements.OfType<ImageCircle>().Single().Source);
        }

        [Theory]
        [InlineData(BadgeBarCodeType.QrCode, BarcodeFormat.QR_CODE)]
        [InlineData(BadgeBarCodeType.Code128, BarcodeFormat.CODE_128)]
        [InlineData(BadgeBarCodeType.None, BarcodeFormat.QR_CODE)]
        public void CodeTypeGivesTheBarcodeFormatOfItsName(BadgeBarCodeType type, BarcodeFormat format)
        {
            // Convert is called with no parameter and no culture; only the value and the target
            // type matter here.
            Assert.Equal(format, new BarcodeTypeConverter().Convert(type, typeof(BarcodeFormat), null, null));
        }
    }
}
