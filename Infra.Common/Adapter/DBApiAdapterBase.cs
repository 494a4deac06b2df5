/*
 * Sends HTTP requests to a REST backend and turns every outcome into a ResponseDetail<T>, retrying
 * until it has a result to hand back. Each MakeRequest variant loops: when a token renewal is
 * pending it first waits on the shared RenewTokenTask, then sends a form POST, JSON POST or GET
 * through HttpClient or Flurl. It sorts timeouts, HTTP failures and other exceptions into a retry,
 * a wait for the network, or an error code, and finally maps the status code to an AppEvent or a
 * token renewal. RenewTokenTask, eventAggregator and _lock are static and shared by all concurrent
 * calls. A 5030 status creates the renewal task once and publishes RenewTokenEvent, and later
 * attempts use whatever token that task yields.
 */
using Flurl.Http;
using Infra.Common.Api;
using Infra.Common.DTO;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Prism.Events;
using Infra.Common.Events;
using MonkeyCache.FileStore;

using Xamarin.Essentials;

using System.IO;
using System.Timers;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Infra.Common.Adapter
{
    public static class DBApiAdapterBase
    {
        /// <summary>
        /// Shared by every call. When non-null, a call that has a non-empty token awaits this task
        /// before each attempt and sends the string it yields as the token. It is created only in
        /// the 5030 branches. Nothing in this class completes it or sets it back to null, so until
        /// another part of the program does, every tokened request keeps waiting.
        /// </summary>
        public static TaskCompletionSource<string> RenewTokenTask;
        /// <summary>
        /// Several publish sites call it without a null check (network-down waits, renewal, status
        /// mapping), so it has to be assigned before any request can reach those paths.
        /// </summary>
        public static IEventAggregator eventAggregator;
        /// <summary>
        /// Makes creating RenewTokenTask and publishing RenewTokenEvent happen once, even when
        /// several requests get 5030 at the same time.
        /// </summary>
        private static object _lock = new object();


        /// <summary>
        /// Builds a failure result whose Data is left at default(T). The integer is the code the
        /// status switch at the end of each loop later acts on.
        /// </summary>
        private static ResponseDetail<T> CreateErrorMessage<T>(int ErrorCode, string message)
        {
            return new ResponseDetail<T>()
            {
                StatusCode = ErrorCode,
                Message = message
            };
        }

        /// <summary>
        /// Returns only when the loop below has a non-null result. It does not return null, and a
        /// caller only gets an exception if one escapes the catch blocks, such as one from an event
        /// subscriber. In the JSON POST and GET branches the server's ResponseDetail envelope is
        /// decoded as is, so StatusCode comes from the response body. Possible results are 0 on
        /// success, a server code, 1100 after retries are used up, 1000 for other exceptions, or
        /// 1306 for the group mapped below.
        /// </summary>
        public static async Task<ResponseDetail<T>> MakeRequest<T>(RestfulApiMethod method, string root_url, string end_point_url, object data, string access_token, string request_id)
        {
            // Path.Combine joins with the platform separator. If end_point_url is rooted (starts
            // with a separator), Path.Combine drops root_url, so callers pass a relative endpoint.
            var url = Path.Combine(root_url, end_point_url);
            ResponseDetail<T> ret = null;
            // Decremented only by timeouts and server-side HTTP failures. Waiting for the network
            // and 5030 renewals never consume it, so a request can loop through those
            // indefinitely. With 3, a request gets one first try plus three retries.
            int retry_counter = 3;

            // Per-attempt timeout in seconds, raised by 10 after each timeout. Trace: attempts run
            // with 3, 13, 23 and 33 seconds, and a timeout on the fourth returns 1100.
            int Timeout = 3;


            // ret stays null for as long as another attempt is wanted. Every retry, network wait
            // and renewal sets ret back to null to stay in the loop.
            while (ret == null)
            {
                // Checked on every pass, so a retry after a 5030 picks up the renewed token. Calls
                // with an empty token never wait and go out without authorization.
                if (RenewTokenTask != null && !string.IsNullOrEmpty(access_token))
                {
                    access_token = await RenewTokenTask.Task;
                }

                try
                {
                    switch (method)
                    {
                        case RestfulApiMethod.URLEnclosePost:
                        {
                            // The form POST goes through a fresh HttpClient instead of Flurl. It
                            // sends no request_id header and no token, and it uses HttpClient's
                            // own timeout instead of the Timeout counter.
                            using var http_client = new HttpClient();

                            // Round-trips data through JSON to get a flat string-to-string
                            // dictionary for form encoding. An object with nested or array
                            // properties fails this conversion and lands in the general Exception
                            // catch, which returns 1000 when the device is online.
                            var content = new FormUrlEncodedContent(JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(data)));

                            using var response = await http_client.PostAsync(url, content);
                            // StatusCode is forced to 0 whatever HTTP status came back, because
                            // HttpClient.PostAsync does not throw on non-success codes. The raw
                            // body is deserialized straight into T without the ResponseDetail
                            // envelope.
                            ret = new ResponseDetail<T>() { StatusCode = 0 };
                            ret.Data = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                            break;
                        }
                        // Flurl throws FlurlHttpException for non-2xx responses by default, so
                        // only successful replies reach ReceiveJson. Their body must be a
                        // ResponseDetail<T> envelope.
                        case RestfulApiMethod.PostJsonAsync:
                            if (string.IsNullOrEmpty(access_token))
                            {
                                // The header name is sent literally as request_id, and its value
                                // is the caller's id with a fixed prefix. No Authorization header
                                // is added when the token is empty.
                                ret = await url
                                    .WithHeader("request_id", "req:mobi:" + request_id)
                                    .WithTimeout(TimeSpan.FromSeconds(Timeout))
                                    .PostJsonAsync(data)
                                    .ReceiveJson<ResponseDetail<T>>();
                            }
                            else
                            {
                                // Adds the token as an OAuth bearer Authorization header, meaning
                                // Flurl prefixes it with the Bearer scheme.
                                ret = await url.WithHeader("request_id", "req:mobi:" + request_id)
                                        .WithOAuthBearerToken(access_token)
                                        .WithTimeout(TimeSpan.FromSeconds(Timeout))
                                        .PostJsonAsync(data)
                                        .ReceiveJson<ResponseDetail<T>>();
                            }

                            break;
                        // For GET, data is not a body. Its public properties become query-string
                        // parameters, and properties whose value is null are left out.
                        case RestfulApiMethod.GetAsync:
                            if (string.IsNullOrEmpty(access_token))
                            {
                                ret = await url.WithHeader("request_id", "req:mobi:" + request_id)
                                    .WithTimeout(TimeSpan.FromSeconds(Timeout))
                                    .SetQueryParams(data, Flurl.NullValueHandling.Remove)
                                    .GetAsync()
                                    .ReceiveJson<ResponseDetail<T>>();
                            }
                            else
                            {
                                // Same GET with the bearer token added, as in the POST branch.
                                ret = await url.WithHeader("request_id", "req:mobi:" + request_id)
                                                .WithOAuthBearerToken(access_token)
                                                .WithTimeout(TimeSpan.FromSeconds(Timeout))
                                                .SetQueryParams(data, Flurl.NullValueHandling.Remove)
                                                .GetAsync()
                                                .ReceiveJson<ResponseDetail<T>>();
                            }
                            break;
                    }
                }
                catch (FlurlHttpTimeoutException err_timeout)
                {
                    // This catch comes before the FlurlHttpException catch because the timeout
                    // exception derives from it. In the other order, timeouts would be handled as
                    // server errors and the timeout would never grow. The ConnectionTimeout event
                    // is published on every timeout, including the last one.
                    eventAggregator?.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.ConnectionTimeout, Message = "Connection timeout" });
                    if (retry_counter > 0)
                    {
                        retry_counter--;
                        // Waits one second before the next pass. Timeout grows only on this path,
                        // not for server errors.
                        await Task.Delay(1000);
                        Timeout += 10;
                        ret = null;
                    }
                    else
                    {
                        ret = CreateErrorMessage<T>(1100, err_timeout.ToString());
                    }
                }
                catch (FlurlHttpException e)
                {
                    // When the device is offline, the failure is blamed on the network. The loop
                    // below publishes ConnectionDown once per second until Connectivity reports
                    // Internet access. Then ret is reset so the request is sent again, with no
                    // limit and without using a retry.
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        while (Connectivity.NetworkAccess != NetworkAccess.Internet)
                        {
                            eventAggregator.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.ConnectionDown, Message = "Network Down" });
                            await Task.Delay(1000);
                        }
                        ret = null;
                    }
                    else
                    {
                        // Online but the call failed, for example a non-2xx status or a dropped
                        // connection. It is retried up to retry_counter times with a one-second
                        // pause, then the exception text is returned under 1100.
                        eventAggregator?.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.ServerError, Message = "Connection end by server" });
                        if (retry_counter > 0)
                        {
                            retry_counter--;
                            await Task.Delay(1000);
                            ret = null;
                        }
                        else
                        {
                            ret = CreateErrorMessage<T>(1100, e.ToString());
                        }
                    }


                }
                catch (Exception e)
                {
                    // Any other exception, such as a JSON deserialization failure or the
                    // form-dictionary conversion above. It gets the same offline wait, but when
                    // online there is no retry: it publishes Undefine and returns 1000 at once.
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        while (Connectivity.NetworkAccess != NetworkAccess.Internet)
                        {
                            eventAggregator.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.ConnectionDown, Message = "Network Down" });
                            await Task.Delay(1000);
                        }
                        ret = null;
                    }
                    else
                    {
                        eventAggregator?.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.Undefine, Message = e.ToString() });

                        ret = CreateErrorMessage<T>(1000, e.ToString());
                    }
                }


                // Switch Error code 
                if (ret != null)
                {
                    // Runs only when an attempt produced a result, either a decoded response or an
                    // error built above. The status decides whether the loop ends here (0, the
                    // 1306 group, default) or goes round again (5030).
                    switch (ret.StatusCode)
                    {
                        case 0:
                            // Tells subscribers that the error state reported by earlier events
                            // has cleared.
                            eventAggregator?.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.NoMoreError, Message = "No more error" });
                            break;
                        case 5030:
                            // Renew token
                            lock (_lock)
                            {
                                // Only the first concurrent request to see 5030 creates the task
                                // and raises RenewTokenEvent with the server message. Requests
                                // that arrive later reuse the existing task, even one that has
                                // already completed, until something else clears it.
                                if (RenewTokenTask == null)
                                {
                                    RenewTokenTask = new TaskCompletionSource<string>();
                                    eventAggregator.GetEvent<RenewTokenEvent>().Publish(ret.Message);
                                }
                            }

                            // Re-enters the loop. On the next pass a call with a non-empty token
                            // awaits RenewTokenTask and resends with its result. A call with an
                            // empty token resends at once.
                            ret = null;
                            break;
                        case 1306: // Connection lost, reCreate UI Mode


                        // 1306 reaches this group through the empty case above. The caller
                        // receives 1306 with the server's message whatever the original code in
                        // this group was, and subscribers get a RenewToken action.
                        case 5010:
                        case 5020:
                        case 5040:
                        case 5050:
                            //Show error message
                            eventAggregator.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.RenewToken, Message = ret.Message });
                            ret = CreateErrorMessage<T>(1306, ret.Message);
                            break;
                        // Anything else, including 1100 and 1000 built in the catch blocks and any
                        // other server code, is returned unchanged after an Undefine event
                        // carrying its message.
                        default:
                            //Show error message
                            eventAggregator.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.Undefine, Message = ret.Message });
                            break;
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Follows the same retry loop as MakeRequest but differs in what it sends and decodes. The
        /// JSON POST and GET branches add userId and a fixed user_agent header and pass the token
        /// verbatim as the Authorization value, with no scheme added. They decode the body straight
        /// into T with StatusCode fixed at 0. Exceptions are only recorded inside the catch blocks
        /// and handled afterwards through state. Requests to the login endpoint get special offline
        /// and 400 handling, and a 401 becomes 5030 once retries run out.
        /// </summary>
        public static async Task<ResponseDetail<T>> MakeRequest1<T>(RestfulApiMethod method, string root_url, string end_point_url, object data, string access_token, string userName, string request_id)
        {
            Exception error = null;

            var url = Path.Combine(root_url, end_point_url);
            ResponseDetail<T> ret = null;
            Stopwatch sw = Stopwatch.StartNew();
            // Same budget as in MakeRequest: timeouts and online HTTP failures use it, but network
            // waits and renewals do not.
            int retry_counter = 3;

            // Starts at 30 seconds and grows by 15 per timeout. Trace: 30, 45, 60, 75 seconds, and
            // a timeout on the fourth attempt returns 1100.
            int Timeout = 30;

            while (ret == null)
            {

                // Same renewal wait as in MakeRequest. It is repeated on every pass, so a 5030
                // retry uses the renewed token.
                if (RenewTokenTask != null && !string.IsNullOrEmpty(access_token))
                {
                    access_token = await DBApiAdapterBase.RenewTokenTask.Task;
                }
                // Outcome of the attempt, set by the catch blocks and read by the switch after
                // them. NONE means the try block finished, so ret already holds a result.
                const int NONE = 0;
                const int TIMEOUT = 1;
                const int EXCEPTION = 2;
                const int THROWABLE = 3;
                int state = NONE;
                try
                {
                    Task<HttpResponseMessage> response = null;

                    switch (method)
                    {
                        // The form POST matches MakeRequest: a new HttpClient, a flat string
                        // dictionary, StatusCode 0 whatever the HTTP status, and no custom headers
                        // or token.
                        case RestfulApiMethod.URLEnclosePost:
                        {
                            using var http_client = new HttpClient();
                            var content = new FormUrlEncodedContent(JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(data)));

                            using var response1 = await http_client.PostAsync(url, content);
                            ret = new ResponseDetail<T>() { StatusCode = 0 };
                            ret.Data = JsonConvert.DeserializeObject<T>(await response1.Content.ReadAsStringAsync());
                            break;
                        }
                        case RestfulApiMethod.PostJsonAsync:
                            if (string.IsNullOrEmpty(access_token))
                            {
                                // With true, Flurl turns underscores in property names into
                                // hyphens, so the headers go out as request-id, userId and
                                // user-agent. The int overload of WithTimeout takes seconds,
                                // matching the TimeSpan overloads used in the other branches.
                                using (response = url
                                .WithHeaders(new
                                {
                                    request_id = "req:mobi:" + request_id,
                                    userId = userName,
                                    user_agent = "RestSharp/1.0.0.5"
                                }, true)
                                .WithTimeout(Timeout)
                                .PostJsonAsync(data)
                               )
                                {
                                    ret = new ResponseDetail<T>() { StatusCode = 0 };
                                    // The body is decoded straight into T with no ResponseDetail
                                    // envelope. A successful call therefore always reports status
                                    // 0, and server codes inside the body are never checked here.
                                    ret.Data = await response.ReceiveJson<T>();
                                    sw.Stop();
                                }
                            }
                            else
                            {
                                // The token string is sent unchanged as the Authorization header.
                                // Any scheme prefix must already be part of access_token or of the
                                // value RenewTokenTask yields.
                                using (response = url.WithHeaders(new
                                {
                                    request_id = "req:mobi:" + request_id,
                                    userId = userName,
                                    user_agent = "RestSharp/1.0.0.5",
                                    Authorization = access_token

                                }, true)
                                        .WithTimeout(TimeSpan.FromSeconds(Timeout))
                                        .PostJsonAsync(data)

                                )
                                {
                                    ret = new ResponseDetail<T>() { StatusCode = 0 };
                                    ret.Data = await response.ReceiveJson<T>();
                                    sw.Stop();
                                }
                            }

                            break;
                        case RestfulApiMethod.GetAsync:
                            if (string.IsNullOrEmpty(access_token))
                            {
                                // GET moves data into the query string and drops null properties.
                                // Headers are the same as in the POST branch.
                                using (response = url
                                .WithHeaders(new
                                {
                                    request_id = "req:mobi:" + request_id,
                                    userId = userName,
                                    user_agent = "RestSharp/1.0.0.5"
                                }, true)
                                .WithTimeout(TimeSpan.FromSeconds(Timeout))
                                .SetQueryParams(data, Flurl.NullValueHandling.Remove)
                                .GetAsync()
                               )
                                {
                                    ret = new ResponseDetail<T>() { StatusCode = 0 };
                                    ret.Data = await response.ReceiveJson<T>();
                                    sw.Stop();
                                }
                            }
                            else
                            {
                                using (response = url.WithHeaders(new
                                {
                                    request_id = "req:mobi:" + request_id,
                                    userId = userName,
                                    user_agent = "RestSharp/1.0.0.5",
                                    Authorization = access_token

                                }, true)
                                .WithTimeout(TimeSpan.FromSeconds(Timeout))
                                .SetQueryParams(data, Flurl.NullValueHandling.Remove)
                                .GetAsync()
                                )
                                {
                                    ret = new ResponseDetail<T>() { StatusCode = 0 };
                                    ret.Data = await response.ReceiveJson<T>();
                                    sw.Stop();
                                }
                            }
                            break;
                    }
                }
                catch (FlurlHttpTimeoutException err_timeout)
                {
                    // The type is recorded and the exception is handled after the try/catch. The
                    // timeout catch must stay before the FlurlHttpException catch because the
                    // timeout type derives from it.
                    error = err_timeout;
                    state = TIMEOUT;
                }

                catch (FlurlHttpException e)
                {
                    error = e;
                    state = EXCEPTION;
                }
                catch (Exception e)
                {
                    error = e;
                    state = THROWABLE;
                }


                // Dispatches on the recorded outcome. For NONE no case matches, and ret keeps the
                // successful result.
                switch (state)
                {
                    case TIMEOUT:
                        var err_timeout = (FlurlHttpTimeoutException)error;
                        sw.Stop();
                        eventAggregator?.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.ConnectionTimeout, Message = "Connection timeout" });
                        // Three retries with a one-second pause each. After that the timeout text
                        // is returned as 1100, which the status switch below reports as Undefine.
                        if (retry_counter > 0)
                        {
                            retry_counter--;
                            await Task.Delay(1000);
                            Timeout += 15;
                            ret = null;
                        }
                        else
                        {
                            ret = CreateErrorMessage<T>(1100, err_timeout.ToString());
                        }
                        break;

                    case EXCEPTION:
                        var e = (FlurlHttpException)error;
                        sw.Stop();
                        // Offline handling depends on the endpoint. Ordinary endpoints wait,
                        // publishing ConnectionDown every second, then resend without using a
                        // retry. Any endpoint containing api/Account/Login stops after the first
                        // one-second wait and returns 5068 with a fixed message.
                        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                        {
                            while (Connectivity.NetworkAccess != NetworkAccess.Internet)
                            {
                                eventAggregator.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.ConnectionDown, Message = "Network Down" });
                                await Task.Delay(1000);
                                // Leaves the wait loop on its first pass for login calls, so a
                                // user trying to sign in offline gets an answer after about a
                                // second.
                                if (!string.IsNullOrEmpty(end_point_url) && end_point_url.Contains("api/Account/Login"))
                                    break;
                            }
                            if (!string.IsNullOrEmpty(end_point_url) && end_point_url.Contains("api/Account/Login"))
                            {
                                ret = CreateErrorMessage<T>(5068, "Thiết bị không có kết nối mạng hoặc 3G-4G, vui lòng kiểm tra lại kết nối!");
                            }
                            else
                            {
                                // Non-login endpoints reach here only after connectivity has
                                // returned, and the null ret sends the request again.
                                ret = null;
                            }
                        }
                        else
                        {
                            eventAggregator?.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.ServerError, Message = "Connection end by server" });
                            // Online HTTP failures are retried first, so a 401 or 400 is sent four
                            // times in all, about three seconds apart, before the branches below
                            // classify it.
                            if (retry_counter > 0)
                            {
                                retry_counter--;
                                await Task.Delay(1000);
                                ret = null;
                            }
                            else
                            {
                                // The login endpoint gets specific codes from the server's error
                                // body. Every other endpoint is only checked for 401.
                                if (!string.IsNullOrEmpty(end_point_url) && end_point_url.Contains("api/Account/Login"))
                                {
                                    // The body is read only when a response exists. A transport
                                    // failure has no response, leaving stRes null, and that falls
                                    // to 1100.
                                    string stRes = e.Call.Response != null ? await e.Call.Response.Content.ReadAsStringAsync() : null;
                                    // Relies on the exception message containing the status text
                                    // 400 (Bad Request) and on a non-empty body. Any other login
                                    // failure returns 1100.
                                    if (!string.IsNullOrEmpty(e.Message) && e.Message.Contains("400 (Bad Request)") && !string.IsNullOrEmpty(stRes))
                                    {
                                        try
                                        {
                                            // The body must deserialize into Response with a
                                            // non-empty error_description. Its text is matched
                                            // against three known phrases in order, and the first
                                            // match picks the result: 5066 for the first phrase
                                            // and 5068 for either of the other two. No match gives
                                            // 1100.
                                            Response response = JsonConvert.DeserializeObject<Response>(stRes);
                                            if (response != null && !string.IsNullOrEmpty(response.error_description))
                                            {

                                                if (response.error_description.Contains("Thông tin thiết bị không chính xác"))
                                                {
                                                    ret = CreateErrorMessage<T>(5066, "Thông tin thiết bị không chính xác");
                                                }
                                                else if (response.error_description.Contains("Tài khoản của bạn đã đăng nhập sai quá 5 lần"))
                                                {
                                                    ret = CreateErrorMessage<T>(5068, "Tài khoản của bạn đã đăng nhập sai quá 5 lần, vui lòng liên lạc với quản trị để được hỗ trợ!");
                                                }
                                                else if (response.error_description.Contains("Thông tin đăng nhập không chính xác"))
                                                {
                                                    ret = CreateErrorMessage<T>(5068, "Thông tin đăng nhập không chính xác, vui lòng kiểm tra lại tài khoản và mật khẩu!");
                                                }
                                                else
                                                {
                                                    ret = CreateErrorMessage<T>(1100, e.ToString());
                                                }

                                            }
                                            else
                                            {
                                                ret = CreateErrorMessage<T>(1100, e.ToString());
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A body that is not valid JSON for Response ends here
                                            // and returns the original HTTP exception text as
                                            // 1100.
                                            ret = CreateErrorMessage<T>(1100, e.ToString());
                                        }

                                    }
                                    else
                                    {
                                        ret = CreateErrorMessage<T>(1100, e.ToString());
                                    }
                                }
                                else if (!string.IsNullOrEmpty(e.Message) && e.Message.Contains("401 (Unauthorized)"))
                                {
                                    // A 401 on a non-login endpoint becomes 5030, which the status
                                    // switch turns into a token renewal and another pass. Trace:
                                    // four 401 replies, then 5030, then a wait on RenewTokenTask,
                                    // then a resend with the new token.
                                    ret = CreateErrorMessage<T>(5030, e.ToString());
                                }
                                else
                                {
                                    ret = CreateErrorMessage<T>(1100, e.ToString());
                                }
                            }

                        }
                        break;

                    // The general Exception path uses the same endpoint-dependent offline wait as
                    // the HTTP path. When online it publishes Undefine and returns 1000 with no
                    // retry.
                    case THROWABLE:
                        var supperError = error;
                        sw.Stop();
                        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                        {
                            while (Connectivity.NetworkAccess != NetworkAccess.Internet)
                            {
                                eventAggregator.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.ConnectionDown, Message = "Network Down" });
                                await Task.Delay(1000);
                                if (!string.IsNullOrEmpty(end_point_url) && end_point_url.Contains("api/Account/Login"))
                                    break;
                            }
                            // Same login rule as the HTTP path: an offline login attempt returns
                            // 5068 instead of waiting.
                            if (!string.IsNullOrEmpty(end_point_url) && end_point_url.Contains("api/Account/Login"))
                            {
                                ret = CreateErrorMessage<T>(5068, "Thiết bị không có kết nối mạng hoặc 3G-4G, vui lòng kiểm tra lại kết nối!");
                            }
                            else
                            {
                                ret = null;
                            }
                        }
                        else
                        {
                            eventAggregator?.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.Undefine, Message = supperError.ToString() });
                            ret = CreateErrorMessage<T>(1000, supperError.ToString());
                        }
                        break;
                }

                // Cleared so that the next pass starts with no recorded exception.
                error = null;




                // Switch Error code 
                if (ret != null)
                {
                    // Status codes here come from this method's own results: 0 on success, or
                    // 1100, 1000, 5030, 5066 or 5068 from the handling above.
                    switch (ret.StatusCode)
                    {
                        case 0:
                            eventAggregator?.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.NoMoreError, Message = "No more error" });
                            break;
                        // Same one-time renewal as in MakeRequest. The null ret makes the next
                        // pass await RenewTokenTask when the call carries a token.
                        case 5030:
                            // Renew token
                            lock (_lock)
                            {
                                if (RenewTokenTask == null)
                                {
                                    RenewTokenTask = new TaskCompletionSource<string>();
                                    eventAggregator.GetEvent<RenewTokenEvent>().Publish(ret.Message);
                                }
                            }

                            ret = null;
                            break;
                        case 1306: // Connection lost, reCreate UI Mode
                        case 5010:
                        case 5020:
                        case 5040:
                        case 5050:
                            //Show error message
                            eventAggregator.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.RenewToken, Message = ret.Message });
                            ret = CreateErrorMessage<T>(1306, ret.Message);
                            break;
                        // 1100, 1000, 5066 and 5068 are returned as built, after an Undefine event
                        // with their message. A login screen therefore receives the message chosen
                        // above.
                        default:
                            //Show error message
                            eventAggregator.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.Undefine, Message = ret.Message });
                            break;
                    }
                }
            }

            // Only reached once ret is non-null. Every successful call carries StatusCode 0 and
            // the decoded T.
            return ret;
        }
        /// <summary>
        /// Has the same body as MakeRequest1, with the same parameters, headers, 30-second timeout
        /// growing by 15, login-endpoint handling and 401-to-5030 mapping. A change to one of the
        /// two has to be repeated in the other to keep them alike.
        /// </summary>
        public static async Task<ResponseDetail<T>> MakeRequest2<T>(RestfulApiMethod method, string root_url, string end_point_url, object data, string access_token, string userName, string request_id)
        {
            Exception error = null;

            var url = Path.Combine(root_url, end_point_url);
            ResponseDetail<T> ret = null;
            Stopwatch sw = Stopwatch.StartNew();
            int retry_counter = 3;

            int Timeout = 30;

            // Loops until ret is non-null. Network waits and 5030 renewals do not use up
            // retry_counter.
            while (ret == null)
            {

                // Waits for a pending renewal before every attempt that carries a token, as in the
                // other variants.
                if (RenewTokenTask != null && !string.IsNullOrEmpty(access_token))
                {
                    access_token = await DBApiAdapterBase.RenewTokenTask.Task;
                }
                const int NONE = 0;
                const int TIMEOUT = 1;
                const int EXCEPTION = 2;
                const int THROWABLE = 3;
                int state = NONE;
                try
                {
                    Task<HttpResponseMessage> response = null;

                    switch (method)
                    {
                        // A form POST with its own HttpClient and no headers. StatusCode is set to
                        // 0 regardless of the HTTP status.
                        case RestfulApiMethod.URLEnclosePost:
                        {
                            using var http_client = new HttpClient();
                            var content = new FormUrlEncodedContent(JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(data)));

                            using var response1 = await http_client.PostAsync(url, content);
                            ret = new ResponseDetail<T>() { StatusCode = 0 };
                            ret.Data = JsonConvert.DeserializeObject<T>(await response1.Content.ReadAsStringAsync());
                            break;
                        }
                        case RestfulApiMethod.PostJsonAsync:
                            if (string.IsNullOrEmpty(access_token))
                            {
                                // Header names have underscores turned into hyphens. The timeout
                                // is given in seconds and the body is decoded straight into T with
                                // status 0.
                                using (response = url
                                .WithHeaders(new
                                {
                                    request_id = "req:mobi:" + request_id,
                                    userId = userName,
                                    user_agent = "RestSharp/1.0.0.5"
                                }, true)
                                .WithTimeout(Timeout)
                                .PostJsonAsync(data)
                               )
                                {
                                    ret = new ResponseDetail<T>() { StatusCode = 0 };
                                    ret.Data = await response.ReceiveJson<T>();
                                    sw.Stop();
                                }
                            }
                            else
                            {
                                // The token is sent verbatim as the Authorization header value,
                                // without a scheme added here.
                                using (response = url.WithHeaders(new
                                {
                                    request_id = "req:mobi:" + request_id,
                                    userId = userName,
                                    user_agent = "RestSharp/1.0.0.5",
                                    Authorization = access_token

                                }, true)
                                        .WithTimeout(TimeSpan.FromSeconds(Timeout))
                                        .PostJsonAsync(data)

                                )
                                {
                                    ret = new ResponseDetail<T>() { StatusCode = 0 };
                                    ret.Data = await response.ReceiveJson<T>();
                                    sw.Stop();
                                }
                            }

                            break;
                        case RestfulApiMethod.GetAsync:
                            if (string.IsNullOrEmpty(access_token))
                            {
                                // GET sends data as query parameters and leaves out null
                                // properties.
                                using (response = url
                                .WithHeaders(new
                                {
                                    request_id = "req:mobi:" + request_id,
                                    userId = userName,
                                    user_agent = "RestSharp/1.0.0.5"
                                }, true)
                                .WithTimeout(TimeSpan.FromSeconds(Timeout))
                                .SetQueryParams(data, Flurl.NullValueHandling.Remove)
                                .GetAsync()
                               )
                                {
                                    ret = new ResponseDetail<T>() { StatusCode = 0 };
                                    ret.Data = await response.ReceiveJson<T>();
                                    sw.Stop();
                                }
                            }
                            else
                            {
                                using (response = url.WithHeaders(new
                                {
                                    request_id = "req:mobi:" + request_id,
                                    userId = userName,
                                    user_agent = "RestSharp/1.0.0.5",
                                    Authorization = access_token

                                }, true)
                                .WithTimeout(TimeSpan.FromSeconds(Timeout))
                                .SetQueryParams(data, Flurl.NullValueHandling.Remove)
                                .GetAsync()
                                )
                                {
                                    ret = new ResponseDetail<T>() { StatusCode = 0 };
                                    ret.Data = await response.ReceiveJson<T>();
                                    sw.Stop();
                                }
                            }
                            break;
                    }
                }
                catch (FlurlHttpTimeoutException err_timeout)
                {
                    // Recorded and handled after the try/catch through state. The timeout catch
                    // stays first because its type derives from FlurlHttpException.
                    error = err_timeout;
                    state = TIMEOUT;
                }

                catch (FlurlHttpException e)
                {
                    error = e;
                    state = EXCEPTION;
                }
                catch (Exception e)
                {
                    error = e;
                    state = THROWABLE;
                }


                switch (state)
                {
                    case TIMEOUT:
                        var err_timeout = (FlurlHttpTimeoutException)error;
                        sw.Stop();
                        eventAggregator?.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.ConnectionTimeout, Message = "Connection timeout" });
                        // Retries with 30, 45, 60 and 75 second timeouts, then returns 1100.
                        if (retry_counter > 0)
                        {
                            retry_counter--;
                            await Task.Delay(1000);
                            Timeout += 15;
                            ret = null;
                        }
                        else
                        {
                            ret = CreateErrorMessage<T>(1100, err_timeout.ToString());
                        }
                        break;

                    case EXCEPTION:
                        var e = (FlurlHttpException)error;
                        sw.Stop();
                        // Offline: ordinary endpoints wait for the network and resend, while login
                        // endpoints return 5068 after a single one-second wait.
                        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                        {
                            while (Connectivity.NetworkAccess != NetworkAccess.Internet)
                            {
                                eventAggregator.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.ConnectionDown, Message = "Network Down" });
                                await Task.Delay(1000);
                                if (!string.IsNullOrEmpty(end_point_url) && end_point_url.Contains("api/Account/Login"))
                                    break;
                            }
                            if (!string.IsNullOrEmpty(end_point_url) && end_point_url.Contains("api/Account/Login"))
                            {
                                ret = CreateErrorMessage<T>(5068, "Thiết bị không có kết nối mạng hoặc 3G-4G, vui lòng kiểm tra lại kết nối!");
                            }
                            else
                            {
                                ret = null;
                            }
                        }
                        else
                        {
                            eventAggregator?.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.ServerError, Message = "Connection end by server" });
                            // Online HTTP failures are retried three times before being
                            // classified.
                            if (retry_counter > 0)
                            {
                                retry_counter--;
                                await Task.Delay(1000);
                                ret = null;
                            }
                            else
                            {
                                // For login, a 400 whose body carries a recognised
                                // error_description becomes 5066 or 5068. Other login failures
                                // become 1100.
                                if (!string.IsNullOrEmpty(end_point_url) && end_point_url.Contains("api/Account/Login"))
                                {
                                    string stRes = e.Call.Response != null ? await e.Call.Response.Content.ReadAsStringAsync() : null;
                                    if (!string.IsNullOrEmpty(e.Message) && e.Message.Contains("400 (Bad Request)") && !string.IsNullOrEmpty(stRes))
                                    {
                                        try
                                        {
                                            // The three phrases are tested in order, and a parse
                                            // failure or missing description gives 1100.
                                            Response response = JsonConvert.DeserializeObject<Response>(stRes);
                                            if (response != null && !string.IsNullOrEmpty(response.error_description))
                                            {

                                                if (response.error_description.Contains("Thông tin thiết bị không chính xác"))
                                                {
                                                    ret = CreateErrorMessage<T>(5066, "Thông tin thiết bị không chính xác");
                                                }
                                                else if (response.error_description.Contains("Tài khoản của bạn đã đăng nhập sai quá 5 lần"))
                                                {
                                                    ret = CreateErrorMessage<T>(5068, "Tài khoản của bạn đã đăng nhập sai quá 5 lần, vui lòng liên lạc với quản trị để được hỗ trợ!");
                                                }
                                                else if (response.error_description.Contains("Thông tin đăng nhập không chính xác"))
                                                {
                                                    ret = CreateErrorMessage<T>(5068, "Thông tin đăng nhập không chính xác, vui lòng kiểm tra lại tài khoản và mật khẩu!");
                                                }
                                                else
                                                {
                                                    ret = CreateErrorMessage<T>(1100, e.ToString());
                                                }

                                            }
                                            else
                                            {
                                                ret = CreateErrorMessage<T>(1100, e.ToString());
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            ret = CreateErrorMessage<T>(1100, e.ToString());
                                        }

                                    }
                                    else
                                    {
                                        ret = CreateErrorMessage<T>(1100, e.ToString());
                                    }
                                }
                                else if (!string.IsNullOrEmpty(e.Message) && e.Message.Contains("401 (Unauthorized)"))
                                {
                                    // After retries, a 401 on any non-login endpoint becomes 5030
                                    // and starts a token renewal.
                                    ret = CreateErrorMessage<T>(5030, e.ToString());
                                }
                                else
                                {
                                    ret = CreateErrorMessage<T>(1100, e.ToString());
                                }
                            }

                        }
                        break;

                    case THROWABLE:
                        var supperError = error;
                        sw.Stop();
                        // Other exceptions wait for the network on ordinary endpoints or return
                        // 5068 for login, and when online return 1000.
                        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                        {
                            while (Connectivity.NetworkAccess != NetworkAccess.Internet)
                            {
                                eventAggregator.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.ConnectionDown, Message = "Network Down" });
                                await Task.Delay(1000);
                                if (!string.IsNullOrEmpty(end_point_url) && end_point_url.Contains("api/Account/Login"))
                                    break;
                            }
                            if (!string.IsNullOrEmpty(end_point_url) && end_point_url.Contains("api/Account/Login"))
                            {
                                ret = CreateErrorMessage<T>(5068, "Thiết bị không có kết nối mạng hoặc 3G-4G, vui lòng kiểm tra lại kết nối!");
                            }
                            else
                            {
                                ret = null;
                            }
                        }
                        else
                        {
                            eventAggregator?.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.Undefine, Message = supperError.ToString() });
                            ret = CreateErrorMessage<T>(1000, supperError.ToString());
                        }
                        break;
                }

                // Clears the recorded exception before the next pass.
                error = null;




                // Switch Error code 
                if (ret != null)
                {
                    // Here 0 ends the loop with a NoMoreError event, 5030 renews and resends, and
                    // other codes are returned with an Undefine event.
                    switch (ret.StatusCode)
                    {
                        case 0:
                            eventAggregator?.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.NoMoreError, Message = "No more error" });
                            break;
                        case 5030:
                            // Renew token
                            lock (_lock)
                            {
                                // Only the first request to hit 5030 creates the shared task and
                                // raises RenewTokenEvent. The others wait on that same task.
                                if (RenewTokenTask == null)
                                {
                                    RenewTokenTask = new TaskCompletionSource<string>();
                                    eventAggregator.GetEvent<RenewTokenEvent>().Publish(ret.Message);
                                }
                            }

                            ret = null;
                            break;
                        case 1306: // Connection lost, reCreate UI Mode
                        case 5010:
                        case 5020:
                        case 5040:
                        case 5050:
                            //Show error message
                            eventAggregator.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.RenewToken, Message = ret.Message });
                            ret = CreateErrorMessage<T>(1306, ret.Message);
                            break;
                        default:
                            //Show error message
                            eventAggregator.GetEvent<AppEvent>().Publish(new AppEventData() { Action = (int)ResponseErrorType.Undefine, Message = ret.Message });
                            break;
                    }
                }
            }

            // ret is non-null here because the loop exits only once a result exists.
            return ret;
        }
    }

   
}
