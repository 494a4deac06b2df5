/*
 * Supplies memory information through MemoryHelper using the Forms context; AndroidInitializer
 * registers it as a container singleton.
 */
using AppSoatVe.Common.Services;
using Xamarin.Forms;

namespace AppSoatVe.Droid.Services
{
    public class AndroidMemoryService: IMemoryService
    {
        public AndroidMemoryService()
        {
        }

        public MemoryInfo GetInfo()
        {
            return MemoryHelper.GetMemoryInfo(Forms.Context);
        }
    }
}
