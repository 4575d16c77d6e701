/*
 * Sends HTTP requests with optional JSON bodies and returns the response text, or that text
 * deserialized into a caller-chosen type. Each Execute overload sets URL and Verb, builds a fresh
 * request with GetHttpRequest, may write a body with SerializeObject, then stores the response and
 * reads it with GetResultData. If a WebException occurs, the error response is stored instead and
 * ExceptionError supplies the return value. The last request and response stay readable through
 * HttpRequest and HttpResponse until the next call replaces them.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using System.Net;
using System.IO;

namespace BaseLibrary.MELI
{
    public class JsonRequest
    {
		private string _url;
        private string _verb;
        /// <summary>
        /// One container is given to every request this instance builds, so cookies returned by one
        /// call are sent on later calls.
        /// </summary>
        public CookieContainer CookieContainer = new CookieContainer();	

        /// <summary>
        /// These hold only the most recent exchange; each Execute call overwrites both.
        /// </summary>
        private HttpWebRequest _httpRequest;
        private HttpWebResponse _httpResponse;

        public JsonRequest(string url, string verb)
        {
            URL = url;
            Verb = verb;
        }

        public JsonRequest()
        {
            // The verb comes from the embedded string table. URL is left null, so the
            // parameterless Execute overloads throw until URL is set.
            Verb = EmbeddedStringTable.GetString(958746372);
        }

        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        public string Verb
        {
            get
            {
                return _verb;
            }
            set
            {
                _verb = value;
            }
        }

        /// <summary>
        /// Every request built by GetHttpRequest uses this value as its ContentType.
        /// </summary>
        public string Content
        {
            get
            {
                return EmbeddedStringTable.GetString(958746382);
            }
        }

        public HttpWebRequest HttpRequest
        {
            get
            {
                return _httpRequest;
            }
        }

        internal void SetHttpRequest(HttpWebRequest httpRequest)
        {
            this._httpRequest = httpRequest;
        }
        
        public HttpWebResponse HttpResponse
        {
            get
            {
                return _httpResponse;
            }
        }

        internal void SetHttpResponse(HttpWebResponse httpResponse)
        {
            this._httpResponse = httpResponse;
        }    

        /// <summary>
        /// A null url or verb keeps the value already stored. The result is a TT on success but the
        /// error string from ExceptionError on a WebException, which is why the return type is
        /// object and callers must check which they got.
        /// </summary>
        public object Execute<TT>(string url, object obj, string verb)
        {
            if (url != null)
            {
                URL = url;
            }

            if(verb != null)
            {
                Verb = verb;
            }

            // The request has to be stored first, because SerializeObject writes to HttpRequest's
            // request stream.
            SetHttpRequest(GetHttpRequest());
            
            //Serialize
            SerializeObject(obj);

            try
            {
                // GetResponse throws WebException for error status codes, and the catch stores
                // e.Response so HttpResponse can still be inspected. That response is null when no
                // reply arrived.
                SetHttpResponse((HttpWebResponse)HttpRequest.GetResponse());
            }
            catch (WebException e)
            {
                SetHttpResponse((HttpWebResponse)e.Response);
                return ExceptionError(e);
            }

            //Deserialize
            return JsonConvert.DeserializeObject<TT>(this.GetResultData());
        }

        /// <summary>
        /// No body is sent and the current Verb is used unchanged.
        /// </summary>
        public object Execute<TT>(string url)
        {
            if (url != null)
            {
                URL = url;
            }
          
            SetHttpRequest(GetHttpRequest());

            try
            {
                SetHttpResponse((HttpWebResponse)HttpRequest.GetResponse());
            }
            catch (WebException e)
            {
                SetHttpResponse((HttpWebResponse)e.Response);
                return ExceptionError(e);
            }

            //Deserialize
            return JsonConvert.DeserializeObject<TT>(this.GetResultData());
        }

        /// <summary>
        /// This overload relies entirely on the stored URL and Verb, and checks URL before any
        /// request is created.
        /// </summary>
        public object Execute<TT>()
        {
            if (URL == null)
            {
                throw new ArgumentException(EmbeddedStringTable.GetString(958746494));
            }

            SetHttpRequest(GetHttpRequest());

            try
            {
                SetHttpResponse((HttpWebResponse)HttpRequest.GetResponse());
            }
            catch (WebException e)
            {
                SetHttpResponse((HttpWebResponse)e.Response);
                return ExceptionError(e);
            }

            //Deserialize
            return JsonConvert.DeserializeObject<TT>(this.GetResultData());
        }

        /// <summary>
        /// Unlike the generic overloads, this returns the raw body string with no deserialization.
        /// </summary>
        public object Execute(string url, object obj, string verb)
        {
            if (url != null)
            {
                URL = url;
            }

            if (verb != null)
            {
                Verb = verb;
            }

            SetHttpRequest(GetHttpRequest());

            //Serialize
            SerializeObject(obj);

            try
            {
                SetHttpResponse((HttpWebResponse)HttpRequest.GetResponse());
            }
            catch (WebException e)
            {
                SetHttpResponse((HttpWebResponse)e.Response);
                return ExceptionError(e);
            }
            return GetResultData();
        }

        public object Execute(string url)
        {
            if (url != null)
            {
                URL = url;
            }           

            SetHttpRequest(GetHttpRequest());

            try
            {
                SetHttpResponse((HttpWebResponse)HttpRequest.GetResponse());
            }
            catch (WebException e)
            {
                SetHttpResponse((HttpWebResponse)e.Response);
                return ExceptionError(e);
            }

            return GetResultData();
        }

        public object Execute()
        {
            if (URL == null)
            {
                throw new ArgumentException(EmbeddedStringTable.GetString(958746494));
            }

            SetHttpRequest(GetHttpRequest());

            try
            {
                SetHttpResponse((HttpWebResponse)HttpRequest.GetResponse());
            }
            catch (WebException e)
            {
                SetHttpResponse((HttpWebResponse)e.Response);
                return ExceptionError(e);
            }

            return GetResultData();
        }      

        /// <summary>
        /// Each call creates a new request from the current URL, Verb and Content, all sharing this
        /// instance's CookieContainer.
        /// </summary>
        internal HttpWebRequest GetHttpRequest()
        {           
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(URL);
            httpRequest.ContentType = Content;
            httpRequest.Method = Verb;
            httpRequest.CookieContainer = CookieContainer;

            return httpRequest;           
        }

        /// <summary>
        /// A null obj skips the body and never opens the request stream. A string is written as-is,
        /// so "abc" goes out as abc instead of the quoted JSON "\"abc\"". Disposing the writer
        /// closes the request stream before GetResponse is called.
        /// </summary>
        internal void SerializeObject(object obj)
        {
            if (obj != null)
            {
                using (var sw = new StreamWriter(HttpRequest.GetRequestStream()))
                {
                    if (obj is string)
                    {
                        sw.Write(obj);
                    }
                    else {
                        sw.Write(JsonConvert.SerializeObject(obj));
                    }
                }
            }
        }

        /// <summary>
        /// This reads the whole body into one string and returns an empty string when no response
        /// is stored. Disposing the reader also closes the response stream, so the body can be read
        /// only once.
        /// </summary>
        internal string GetResultData()
        {
            if (HttpResponse != null)
            {
                using (var streamReader = new StreamReader(HttpResponse.GetResponseStream()))
                {
                    return streamReader.ReadToEnd();
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// When the server replied, its body is returned so the caller sees the error payload.
        /// Failures with no response, such as a connection error, return the exception message
        /// instead.
        /// </summary>
        internal string ExceptionError(WebException e)
        {
            if (e.Response == null)
            {
                return e.Message;
            }

            using (var streamReader = new StreamReader(e.Response.GetResponseStream()))
            {
                return streamReader.ReadToEnd();
            }
        }
    }
}
