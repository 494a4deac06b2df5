/*
 * Carries an error code and description, bound by matching JSON property names.
 */
using Newtonsoft.Json;

namespace Infra.Common.Adapter
{
    public class Response
    {
        public string error { get; set; }
        public string error_description { get; set; }
    }
}
