/*
 * Holds the signed-in session's values: device and user identity, tokens, the profile, the
 * saved-login choice and password, the banner and version data. Only UserProfile raises
 * PropertyChanged. Every other setter assigns silently, so bindings to those properties do not
 * refresh when they change.
 */
using Infra.Common.Form.Models;
using Infra.Common.Services;
using Prism.Navigation;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Infra.Common.Helpers
{
    public class SettingInfo : INotifyPropertyChanged
    {
        private string _DeviceID;
        private string _UserName;
        private string _UserFullName ;
        private string _AccessToken;
        private string _RefreshToken;
        private string _IDToken;
        private short _ChucDanhID;
        private string _MaDV;
        private string _MaCT;
        private NhanVienModel _userProfile;

        public string DeviceID { get => _DeviceID; set => _DeviceID = value; }
        public string UserName { get => _UserName; set => _UserName = value; }
        public string UserFullName { get => _UserFullName; set => _UserFullName = value; }
        public string AccessToken { get => _AccessToken; set => _AccessToken = value; }
        public string RefreshToken { get => _RefreshToken; set => _RefreshToken = value; }
        public string IDToken { get => _IDToken; set => _IDToken = value; }
        public short ChucDanhID { get => _ChucDanhID; set => _ChucDanhID = value; }
        public string MaDV { get => _MaDV; set => _MaDV = value; }
        public string MaCT { get => _MaCT; set => _MaCT = value; }

        public NhanVienModel UserProfile { get => _userProfile; 
            set {
                _userProfile = value;
                RaisePropertyChanged(nameof(UserProfile));
            }
        }

        /// <summary>
        /// Looked up through DependencyService on every read. If no IAssemblyInfoService is
        /// registered, the null-conditional call leaves AppName null.
        /// </summary>
        public string AppName => DependencyService .Get<IAssemblyInfoService>()?.GetAppName();

        /// <summary>
        /// String concatenation treats null as empty, so a DeviceID of "abc" with a null AppName
        /// gives "abc@".
        /// </summary>
        public string ClientID => DeviceID + "@" + AppName;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the name when this is called from a property without an
        /// argument. Blank names are ignored rather than raised.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (!string.IsNullOrWhiteSpace(propertyName))
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool LuuTK { get; set; }
        public string MatKhau { get; set; }
        public string CompanyBanner { get; set; }

        public string CurrentVersion { get; set; }
        public string AppStoreVersion { get; set; }
        public string UpdateVersionURL { get; set; }
    }
}
