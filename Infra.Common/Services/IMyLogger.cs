/*
 * Contract for writing tagged debug and error log messages.
 */
namespace Infra.Common.Services
{
    public interface IMyLogger
    {
        void WriteDebugLog(string tag, string msg);

        void WriteErrorLog(string tag, string msg);
    }
}
