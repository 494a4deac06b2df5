namespace Infra.Common.Api
{
    /// <summary>
    /// Values of AppEventData.Action. ChildBaseViewModel shows a bar for 100, 300, 500 and 600 and
    /// clears it on 900; a timeout changes nothing there.
    /// </summary>
    public enum ResponseErrorType
    {
        ConnectionDown = 100,
        ServerError = 300,
        Undefine = 500,
        RenewToken = 600,
        ConnectionTimeout = 700,
        NoMoreError = 900
    }
}
