namespace AppSoatVe.Common.Services
{
    /// <summary>
    /// Device memory state as the platform reports it through IMemoryService.
    /// </summary>
    public class MemoryInfo
    {
    }
}
