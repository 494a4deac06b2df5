using System;

namespace Infra.Common.Config
{
    /// <summary>
    /// Addresses and keys of the servers the app talks to. Every root URL is built from one
    /// setting, the environment variable APPSOATVE_SERVER (default http://127.0.0.1:5080/).
    /// product_env picks the Pro_ roots; otherwise the Dev_ roots, which the settings cache can
    /// override.
    /// </summary>
    public static class Configuration
    {
        private static string _server = Slash(Environment.GetEnvironmentVariable("APPSOATVE_SERVER") ?? "http://127.0.0.1:5080/");
        public static string Server
        {
            get => _server;
            set => _server = Slash(value);
        }

        private static string Slash(string url) => url.EndsWith("/") ? url : url + "/";

        public static bool product_env { get; set; } = true;
        /// <summary>
        /// Set while the history page sends every pending log itself, so the background upload
        /// chain does not start another send.
        /// </summary>
        public static bool isStopServiceGuiDuLieu { get; set; }

        public static string Pro_Web_api => Server + "soatve/";
        public static string Pro_Mobile_api => Server + "mobile/";
        public static string Pro_DanhMuc_api => Server + "danhmuc/";
        public static string Pro_File_url => Server + "files/";
        public static string Pro_Socket_url => Server + "socket/";
        public static string Pro_KeyCloak_Root => Server + "auth/realms/soatve";
        public static string Pro_GioTauGiaVe_api => Server + "web/giotau/";
        public static string Pro_VeCon_url => Server + "web/vecon";
        /// <summary>
        /// The app store's page of an app, to be followed by the package name.
        /// </summary>
        public static string Store_url => Server + "web/store/apps/details?hl=en_CA&id=";

        public static string Dev_Web_api { get; set; } = Pro_Web_api;
        public static string Dev_Mobile_api { get; set; } = Pro_Mobile_api;
        public static string Dev_DanhMuc_api { get; set; } = Pro_DanhMuc_api;
        public static string Dev_File_url { get; set; } = Pro_File_url;
        public static string Dev_Socket_url { get; set; } = Pro_Socket_url;
        public static string Dev_KeyCloak_Root { get; set; } = Pro_KeyCloak_Root;

        public static string SoatVe_api => product_env ? Pro_Web_api : Dev_Web_api;
        public static string Mobile_api => product_env ? Pro_Mobile_api : Dev_Mobile_api;
        public static string DanhMuc_api => product_env ? Pro_DanhMuc_api : Dev_DanhMuc_api;
        public static string File_url => product_env ? Pro_File_url : Dev_File_url;
        public static string KeyCloak_Root => product_env ? Pro_KeyCloak_Root : Dev_KeyCloak_Root;
        public static string Soat_HanhLy_api => Server + "hanhly/";
        public static string Soat_HangLe_api => Server + "hangle/";

        /// <summary>
        /// Shared secret of the luggage and parcel services; requests carry its MD5.
        /// </summary>
        public static readonly string ApiKeySoatHanhLy = Environment.GetEnvironmentVariable("APPSOATVE_HANHLY_KEY") ?? "soathanhly-local-key";
        /// <summary>
        /// Account and key of the file store that photos are uploaded to.
        /// </summary>
        public static readonly string MaCT_UploadFile = "soatve";
        public static readonly string ApiKeyUploadFile = Environment.GetEnvironmentVariable("APPSOATVE_FILE_KEY") ?? "soatve-file-key";

        public const string Hotline = "1900 0000";
        public const string HotlineHanoi = "024 0000 0000";
        public const string HotlineSaigon = "028 0000 0000";
    }
}
