// Stand-in for RestSharp.Contrib.HttpUtility (old RestSharp releases, not served): hands on to
// the framework's System.Web.HttpUtility.
using System.Collections.Specialized;

namespace RestSharp.Contrib
{
    public static class HttpUtility
    {
        public static NameValueCollection ParseQueryString(string query)
        {
            return System.Web.HttpUtility.ParseQueryString(query);
        }
    }
}
