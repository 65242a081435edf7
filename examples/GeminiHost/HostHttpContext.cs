/*
 * Stands in for the web server's request, so an app can be called from a command line.
 * HostHttpContext creates a HostHttpRequest, and that request wraps its list of files in a
 * HostFileCollection. Each HostPostedFile serves its bytes from a memory stream. The form, method,
 * url and files are fixed when the context is built; only the Items dictionary and Referrer can
 * change afterwards.
 */
namespace GeminiHostExample
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Web;

    /// <summary>
    /// The request as the host's web server hands it to an app: its method, url, form values and
    /// posted files (the query string is empty here).
    /// </summary>
    public class HostHttpContext : HttpContextBase
    {
        private readonly HostHttpRequest m_Request;
        /// <summary>
        /// Each context gets its own empty Items dictionary, so nothing stored there carries over
        /// to another request.
        /// </summary>
        private readonly IDictionary m_Items = new Dictionary<object, object>();

        public HostHttpContext(NameValueCollection form, string method = "POST", Uri url = null, IList<HostPostedFile> files = null)
        {
            // Defaults are applied here: the url becomes the host's root, and the file list
            // becomes an empty list, so Files is never null.
            m_Request = new HostHttpRequest(form, method, url ?? new Uri("http://localhost/"), files ?? new List<HostPostedFile>());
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
    /// A request: Request[key] reads the form first, then the query string.
    /// </summary>
    public class HostHttpRequest : HttpRequestBase
    {
        private readonly NameValueCollection m_Form;
        /// <summary>
        /// The query string and headers begin empty and are never filled here.
        /// </summary>
        private readonly NameValueCollection m_QueryString = new NameValueCollection();
        private readonly NameValueCollection m_Headers = new NameValueCollection();
        private readonly string m_Method;
        private readonly Uri m_Url;
        private readonly HostFileCollection m_Files;

        public HostHttpRequest(NameValueCollection form, string method, Uri url, IList<HostPostedFile> files)
        {
            m_Form = form;
            m_Method = method;
            m_Url = url;
            m_Files = new HostFileCollection(files);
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
            get { return m_Method; }
        }

        public override NameValueCollection Headers
        {
            get { return m_Headers; }
        }

        public override Uri Url
        {
            get { return m_Url; }
        }

        /// <summary>
        /// The path below the host's root, e.g. "~/api/breezereply/getoptions/1", as routes match it.
        /// </summary>
        public override string AppRelativeCurrentExecutionFilePath
        {
            get { return "~" + m_Url.AbsolutePath; }
        }

        public override string PathInfo
        {
            // There is always no extra path after the matched one.
            get { return string.Empty; }
        }

        public override HttpFileCollectionBase Files
        {
            get { return m_Files; }
        }

        /// <summary>
        /// The page the request came from, or null.
        /// </summary>
        public Uri Referrer { get; set; }

        public override Uri UrlReferrer
        {
            get { return Referrer; }
        }

        public override string this[string key]
        {
            // When a key is in neither collection, the result is null. Because the query string
            // stays empty, in practice this reads only the form.
            get { return m_Form[key] ?? m_QueryString[key]; }
        }
    }

    /// <summary>
    /// A file posted with the form.
    /// </summary>
    public class HostPostedFile : HttpPostedFileBase
    {
        private readonly string m_Name;
        private readonly string m_ContentType;
        private readonly Stream m_Content;

        public HostPostedFile(string name, string contentType, byte[] content)
        {
            m_Name = name;
            m_ContentType = contentType;
            // The byte array is wrapped in a memory stream, and that stream is both InputStream
            // and the source of ContentLength.
            m_Content = new MemoryStream(content);
        }

        public override string FileName
        {
            get { return m_Name; }
        }

        public override string ContentType
        {
            get { return m_ContentType; }
        }

        public override int ContentLength
        {
            // The stream's 64-bit length is cast to int.
            get { return (int)m_Content.Length; }
        }

        public override Stream InputStream
        {
            get { return m_Content; }
        }
    }

    /// <summary>
    /// The files posted with the form, by position.
    /// </summary>
    public class HostFileCollection : HttpFileCollectionBase
    {
        private readonly IList<HostPostedFile> m_Files;

        public HostFileCollection(IList<HostPostedFile> files)
        {
            m_Files = files;
        }

        public override int Count
        {
            get { return m_Files.Count; }
        }

        public override HttpPostedFileBase this[int index]
        {
            // An index outside the list throws from the underlying list.
            get { return m_Files[index]; }
        }

        public override HttpPostedFileBase this[string name]
        {
            // This matches on FileName, which is the posted file's own name and not a form field
            // name. The first match wins, and the result is null when nothing matches.
            get { return m_Files.FirstOrDefault(f => f.FileName == name); }
        }
    }
}
