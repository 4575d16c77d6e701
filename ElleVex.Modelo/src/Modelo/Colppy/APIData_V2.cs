/*
 * Plain data shapes for replies from a remote API. A reply pairs service metadata, a numeric
 * status with its message, and a response body. The two parallel pairs differ mainly in whether
 * data is one dynamic record or a list of them. None of these types has behavior.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace ElleVex.Modelo.Colppy
{
    public class APIData
    {
        public String claveSesion { get; set; }
    }

    public class APIResponseArray
    {
        public bool success { get; set; }
        public string message { get; set; }
        /// <summary>
        /// Each ExpandoObject record carries whatever fields the reply had, and they are read by
        /// name at run time.
        /// </summary>
        public List<ExpandoObject> data { get; set; }
        public object dataObj { get; set; }
    }

    public class APIResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
        public ExpandoObject data { get; set; }
        public object dataObj { get; set; }

        public string proximoNum { get; set; }
    }

    public class APIRespuestaArray
    {
        public APIService service { get; set; }
        public APIResult result { get; set; }
        public APIResponseArray response { get; set; }

    }

    public class APIRespuesta
    {
        public APIService service { get; set; }
        public APIResult result { get; set; }
        public APIResponse response { get; set; }
        public String json { get; set; }
    }


    public class APIResult
    {
        public int estado { get; set; }
        public String mensaje { get; set; }
    }

    public class APIService
    {
        public string provision { get; set; }
        public string operacion { get; set; }
        public string version { get; set; }
        public DateTime response_date { get; set; }
    }
}
