/*
 * Exposes ReInitApp, which in InitAppService only reports initialisation as finished.
 */
namespace AppSoatVe.Initialization.Services
{
    public interface IInitAppService
    {
        void ReInitApp();
    }
}
