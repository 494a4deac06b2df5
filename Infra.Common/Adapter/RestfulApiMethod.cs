using Flurl;
using Flurl.Http;
using Newtonsoft.Json;

namespace Infra.Common.Adapter
{
    /// <summary>
    /// Backed by short, so values cast to and from short stay within its range.
    /// </summary>
    public enum RestfulApiMethod : short
    {
        PostJsonAsync, GetAsync, URLEnclosePost,
        // Names the adapters call the same methods by.
        POST = PostJsonAsync, Post = PostJsonAsync, GET = GetAsync, FORM = URLEnclosePost
    }



}
