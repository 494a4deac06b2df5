namespace Infra.Common.Events
{
    /// <summary>
    /// Outcome of a background job, published when the job ends. Code is "SUCCESS", "ERROR" or a
    /// job-specific code; Data carries the job's result.
    /// </summary>
    public class BackGrndMsg
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }

        public BackGrndMsg(string code, string message = null, object data = null)
        {
            Code = code;
            Message = message;
            Data = data;
        }
    }
}
