/*
 * Declares a single call that reports memory information as a MemoryInfo.
 */
namespace AppSoatVe.Common.Services
{
    public interface IMemoryService
    {
       MemoryInfo GetInfo();
    }
}
