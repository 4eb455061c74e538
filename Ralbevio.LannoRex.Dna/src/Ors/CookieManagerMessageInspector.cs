/*
 * Keeps the cookies that service replies set and sends them on later requests. AfterReceiveReply
 * records each new Set-Cookie value and, for two name prefixes, drops the older value with the
 * same prefix; it then marks the joined header as stale. BeforeSendRequest rebuilds the
 * semicolon-joined string only when it is stale and adds it as the Cookie header. One lazily
 * created instance holds this state for every endpoint that uses it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace Ralbevio.LannoRex.Dna.Ors {
    class CookieManagerMessageInspector : IClientMessageInspector {
        static CookieManagerMessageInspector instance;

        /// <summary>
        /// Holds whole Set-Cookie header values as received, in arrival order.
        /// </summary>
        List<string> mCookies = new List<string>();
        /// <summary>
        /// Holds the Cookie header built from mCookies. It stays null until the first rebuild and
        /// is rebuilt only when mUpdateSharedCookie is set.
        /// </summary>
        string mSharedCookie = null;
        bool mUpdateSharedCookie = false;

        private CookieManagerMessageInspector() { }
        public static CookieManagerMessageInspector Instance {
            get {
                if (instance == null)
                    instance = new CookieManagerMessageInspector();
                return instance;
            }
        }

        /// <summary>
        /// Empties both the list and the cached header. The next request then sends an empty Cookie
        /// header unless a new cookie arrives first.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ClearCachedCookies() {
            mCookies.Clear();
            mSharedCookie = String.Empty;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AfterReceiveReply(ref System.ServiceModel.Channels.Message reply, object correlationState) {
            HttpResponseMessageProperty httpResponsePropertyResponse = reply.Properties[HttpResponseMessageProperty.Name] as HttpResponseMessageProperty;
            if (httpResponsePropertyResponse != null) {
                string cookie = httpResponsePropertyResponse.Headers[HttpResponseHeader.SetCookie];

                if (!String.IsNullOrEmpty(cookie)) {
                    // An exact repeat of a stored value is ignored and does not mark the header
                    // stale.
                    if (!mCookies.Contains(cookie))
                    {
                        // For these two prefixes the older value with the same prefix is removed
                        // first, so only the latest one is sent. Cookies with any other prefix
                        // accumulate.
                        if (cookie.StartsWith("SICloud"))
                        {
                            removeCookie("SICloud");
                        }
                        else if (cookie.StartsWith(".ASPXAUTH"))
                        {
                            removeCookie(".ASPXAUTH");
                        }
                        mCookies.Add(cookie);
                        mUpdateSharedCookie = true;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first stored value that starts with the prefix. At most one value is removed
        /// per call, and nothing is removed if there is no match.
        /// </summary>
        private void removeCookie(string cookieToRemove)
        {
            string cookie = String.Empty;
            foreach (string c in mCookies)
            {
                if (c.StartsWith(cookieToRemove))
                {
                    cookie = c;
                    break;
                }
            }
            if (!String.IsNullOrEmpty(cookie))
                mCookies.Remove(cookie);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public object BeforeSendRequest(ref System.ServiceModel.Channels.Message request, IClientChannel channel) {
            // Adds an HTTP request property when the message has none, so the Cookie header has a
            // place to go.
            if (!request.Properties.ContainsKey(HttpRequestMessageProperty.Name))
                request.Properties.Add(HttpRequestMessageProperty.Name, new HttpRequestMessageProperty());
            HttpRequestMessageProperty httpRequestProperty = (HttpRequestMessageProperty)request.Properties[HttpRequestMessageProperty.Name];
            // Example: stored values "a=1" and "b=2" become "a=1;b=2;", and the trim turns that
            // into "a=1;b=2".
            if (mUpdateSharedCookie) {
                mSharedCookie = String.Empty;
                foreach (string cookie in mCookies)
                    mSharedCookie += String.Format("{0};", cookie);
                mSharedCookie = mSharedCookie.TrimEnd(';');
                mUpdateSharedCookie = false;
            }
            
            httpRequestProperty.Headers.Add(HttpRequestHeader.Cookie, mSharedCookie);
            // Returns no correlation state; AfterReceiveReply ignores its correlationState
            // argument.
            return null;
        }
    }
}
