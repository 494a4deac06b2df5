namespace Infra.Common.DTO
{
    /// <summary>
    /// Result of an API call. StatusCode 0 means success; any other value is a server status or one
    /// of DBApiAdapterBase's own codes, with Message telling why.
    /// </summary>
    public class ResponseDetail<T>
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
