using System;
using System.Net;

namespace Evritra.IdeaLife.Common
{
    /// <summary>
    /// Reads the cookies that a site sets.
    /// </summary>
    public static class GetCookieHelper
    {
        /// <summary>
        /// Requests uri and gets the cookies of its reply.
        /// </summary>
        public static CookieContainer GetUriCookieContainer(Uri uri)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.CookieContainer = new CookieContainer();
            using (request.GetResponse())
            {
                return request.CookieContainer;
            }
        }
    }
}
