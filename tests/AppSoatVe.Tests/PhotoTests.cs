using ImageMagick;
using Infra.PhotoCamera.Droid;
using Plugin.Permissions;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// Photos of a passenger's papers on the ticket detail ("Chụp ảnh giấy tờ"): the gallery's, the camera app left
    /// without a photo, a refused permission, and the size of what is uploaded.
    /// </summary>
    public class PhotoTests
    {
        /// <summary>A PNG photo of width x height pixels.</summary>
        internal static string Png(uint width = 40, uint height = 30)
        {
            var file = Path.Combine(Path.GetTempPath(), "photo-" + Guid.NewGuid().ToString("N") + ".png");
            using (var image = new MagickImage(MagickColors.SteelBlue, width, height))
                image.Write(file, MagickFormat.Png);
            return file;
        }

        /// <summary>NA1's ticket 71000140 on its detail page, with the photo sheet open.</summary>
        private static Phone OnTheDetail()
        {
            var phone = CheckJobTests.OnNA1();
            phone.Menu("Soát vé");
            phone.Run("scan " + CheckJobTests.Qr(71000140));
            phone.Until("Vé 71000140");
            phone.Tap("Chụp ảnh giấy tờ");
            return phone;
        }

        /// <summary>The link of the uploaded photo, once the page shows it.</summary>
        internal static string Uploaded(Phone phone)
        {
            string line = phone.Until("[tap] image " + phone.Server.Url).Split('\n').First(x => x.Contains("[tap] image " + phone.Server.Url));
            return line.Substring(line.IndexOf(phone.Server.Url)).Split(' ')[0];
        }

        [Fact]
        public void PhotoPickedInTheGallery_IsUploadedAsItIs()
        {
            using var phone = OnTheDetail();
            var png = Png();
            phone.Answer("Chọn ảnh đã chụp");
            phone.Until("act=android.intent.action.GET_CONTENT");
            phone.Run("gallery " + png);
            var link = Uploaded(phone);
            Assert.Equal(File.ReadAllBytes(png), new HttpClient().GetByteArrayAsync(link).Result);
        }

        [Fact]
        public void LargePhoto_IsShrunkToFitForUpload()
        {
            using var phone = OnTheDetail();
            phone.Answer("Chụp ảnh mới");
            phone.Until("act=android.media.action.IMAGE_CAPTURE");
            phone.Run("camera " + Png(2000, 1000));
            var link = Uploaded(phone);
            var uploaded = new MagickImageInfo(new HttpClient().GetByteArrayAsync(link).Result);
            Assert.Equal((ImageService.MaxSize, ImageService.MaxSize / 2), ((int)uploaded.Width, (int)uploaded.Height));
        }

        [Fact]
        public void RefusedStoragePermission_OpensNoGallery()
        {
            using var phone = OnTheDetail();
            // The user refuses at the permission prompt.
            CrossPermissions.UserGrants = false;
            try
            {
                var screen = phone.Answer("Chọn ảnh đã chụp");
                Assert.DoesNotContain("act=android.intent.action.GET_CONTENT", screen);
                Assert.Contains("Vé 71000140", screen);
            }
            finally
            {
                CrossPermissions.UserGrants = true;
            }
        }

        [Fact]
        public void LeavingTheCameraWithoutAPhoto_ComesBackToTheDetail()
        {
            using var phone = OnTheDetail();
            phone.Answer("Chụp ảnh mới");
            phone.Until("act=android.media.action.IMAGE_CAPTURE");
            phone.Run("back");
            Assert.Contains("Vé 71000140", phone.Until("Vé 71000140"));
            Assert.DoesNotContain("[tap] image http", phone.Screen);
        }
    }
}
