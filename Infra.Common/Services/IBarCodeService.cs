/*
 * Contract for starting, stopping and closing a platform barcode reader.
 */
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Infra.Common.Services
{
    public interface IBarCodeService
    {
        void StartReader();
        void StopReader();
        void CloseReader();
    }
}
