/*
 * Gives an empty MemoryInfo for any context; the context is never read.
 */
using Android.Content;
using AppSoatVe.Common.Services;

namespace AppSoatVe.Droid.Services
{
    public static class MemoryHelper
    {
        public static MemoryInfo GetMemoryInfo(Context context)
        {
            return new MemoryInfo();
        }
    }
}
