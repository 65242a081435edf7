namespace GeminiHostExample
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Web;

    /// <summary>
    /// The request as the host's web server hands it to an app: the form values (and the query
    /// string, empty here).
    /// </summary>
    public class HostHttpContext : HttpContextBase
    {
        private readonly HostHttpRequest m_Request;
        private readonly IDictionary m_Items = new Dictionary<object, object>();

        public HostHttpContext(NameValueCollection form)
        {
            m_Request = new HostHttpRequest(form);
        }

        public override HttpRequestBase Request
        {
            get { return m_Request; }
        }

        public override IDictionary Items
        {
            get { return m_Items; }
        }
    }

    /// <summary>
    /// A posted request: Request[key] reads the form first, then the query string.
    /// </summary>
    public class HostHttpRequest : HttpRequestBase
    {
        private readonly NameValueCollection m_Form;
        private readonly NameValueCollection m_QueryString = new NameValueCollection();

        public HostHttpRequest(NameValueCollection form)
        {
            m_Form = form;
        }

        public override NameValueCollection Form
        {
            get { return m_Form; }
        }

        public override NameValueCollection QueryString
        {
            get { return m_QueryString; }
        }

        public override string HttpMethod
        {
            get { return "POST"; }
        }

        public override string this[string key]
        {
            get { return m_Form[key] ?? m_QueryString[key]; }
        }
    }
}
