using System;
using System.Net;

namespace AddIn
{
    // Особый класс WebClient с ограниченным временем ожидания операций
    public class ExtendedWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            // The cast holds only for HTTP(S) addresses; other schemes return another request type
            // and throw InvalidCastException.
            HttpWebRequest _request = (HttpWebRequest)base.GetWebRequest(address);
            //                      (от подключения до готовности потока ответа)
            _request.Timeout = 10000;            //  (миллисекунды) Значение по умолчанию — 100 секунд (100000)
            _request.ReadWriteTimeout = 10000;   //  (миллисекунды) Значение по умолчанию — 300 секунд (300000) 
            // Limits the wait for a 100-Continue reply before the body is sent.
            _request.ContinueTimeout = 5000;     //  (миллисекунды)
            return _request;
        }
    }
}
