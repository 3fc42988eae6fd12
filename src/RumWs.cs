/*
 * Calls a SOAP web service over HTTP. Callers set Url, NameSpace and MethodName, either directly
 * or through the constructor, and pass a complete SOAP envelope to Invoke. The envelope is POSTed
 * as UTF-8 text/xml, and the reply is parsed into ResultXML, with the raw text kept in
 * ResultString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Net;

namespace Gestor
{
    class RumWs
    {
        public string Url { get; set; }

        public string NameSpace { get; set; }

        public string MethodName { get; set; }

        public Dictionary<string, string> Params = new Dictionary<string, string>();

        public XDocument ResultXML;

        public string ResultString;

        public RumWs()
        {

        }

        public RumWs(string url, string nameSpace, string methodName)
        {
            this.Url = url;
            this.NameSpace = nameSpace;
            this.MethodName = methodName;
        }

        public void Invoke(string soapStr)
        {
            Invoke(false, soapStr);
        }

        public void Invoke(bool encode, string soapStr)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(this.Url);

                // SOAPAction is the namespace and method name joined with no separator and wrapped
                // in quotes, e.g. urn:svc/ and Get give "urn:svc/Get".
                req.Headers.Add("SOAPAction", string.Format("\"{0}{1}\"", this.NameSpace, this.MethodName));

                req.ContentType = "text/xml;charset=\"utf-8\"";

                req.Accept = "text/xml";

                req.Method = "POST";

                // Disposing the writer flushes the envelope and closes the request stream before
                // GetResponse sends the request.
                using (Stream stm = req.GetRequestStream())
                {
                    using (StreamWriter stmw = new StreamWriter(stm))
                    {
                        stmw.Write(soapStr);
                    }
                }

                try
                {
                    using (StreamReader reader = new StreamReader(req.GetResponse().GetResponseStream()))
                    {
                        string response = reader.ReadToEnd();
                        // The reply must be well-formed XML; otherwise XDocument.Parse throws, and
                        // ResultString is left unchanged.
                        ResultXML = XDocument.Parse(response);
                        ResultString = response;
                    }
                }
                catch (System.Web.Services.Protocols.SoapHeaderException shex)
                {
                    throw new Exception(shex.Message);
                }
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message);
            }
        }
    }

}
