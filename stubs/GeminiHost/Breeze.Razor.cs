// Stands in for the Gemini host's API: Solvalix.Foundation.Web.Mvc.Razor.RazorCacheManager (renders Razor templates
// such as canned responses, alert templates and the apps' partial views), on System.Web.Razor and the C# compiler.
namespace Solvalix.Foundation.Web.Mvc.Razor
{
    using global::System;
    using global::System.CodeDom.Compiler;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Linq;
    using global::System.Text;
    using global::System.Text.RegularExpressions;
    using global::System.Web;
    using global::System.Web.Razor;
    using global::System.Web.Razor.Generator;
    using global::System.Web.WebPages;
    using global::System.Web.WebPages.Instrumentation;
    using Microsoft.CSharp;

    /// <summary>
    /// Compiles Razor templates once per key and text, and renders them with a model.
    /// </summary>
    public partial class RazorCacheManager
    {
        private static readonly RazorCacheManager m_Instance = new RazorCacheManager();

        private readonly Dictionary<string, Type> m_Templates = new Dictionary<string, Type>();

        public static RazorCacheManager Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// Renders the template text with the model (reached in the template as Model, dynamic). The
        /// compiled template is kept under the key until the text changes. The context, view bag and
        /// isolation flag are the host's web context; the stand-in renders outside a request and
        /// ignores them.
        /// </summary>
        public string Generate(object context, string key, string template, object model, object viewBag, bool isolated)
        {
            Type type;

            lock (m_Templates)
            {
                var cacheKey = key + "\n" + template;

                if (!m_Templates.TryGetValue(cacheKey, out type))
                {
                    type = Compile(template ?? string.Empty);
                    m_Templates[cacheKey] = type;
                }
            }

            var instance = (RazorTemplate)Activator.CreateInstance(type);
            instance.Model = model;

            return instance.Render();
        }

        private static Type Compile(string template)
        {
            var host = new RazorEngineHost(new CSharpRazorCodeLanguage())
            {
                DefaultBaseClass = typeof(RazorTemplate).FullName,
                DefaultNamespace = "RazorTemplates",
                DefaultClassName = "Template",
                GeneratedClassContext = new GeneratedClassContext("Execute", "Write", "WriteLiteral")
            };
            host.NamespaceImports.Add("System");
            host.NamespaceImports.Add("System.Linq");
            host.NamespaceImports.Add("System.Collections.Generic");

            // A view's @model line types Model in MVC; here Model is dynamic, so the line is dropped.
            template = Regex.Replace(template, @"^\s*@model\s.*$", string.Empty, RegexOptions.Multiline);

            var code = new RazorTemplateEngine(host).GenerateCode(new StringReader(template));
            if (!code.Success)
            {
                throw new InvalidOperationException("Razor template: " + string.Join("; ", code.ParserErrors.Select(e => e.ToString())));
            }

            // The template may use any type the running program has loaded, as a view may use any of the site's;
            // the generated code itself needs System.Web.WebPages (attribute values), loaded here if not yet.
            typeof(System.Web.WebPages.AttributeValue).Assembly.GetName();
            var references = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.Location.Length > 0 && a != typeof(object).Assembly)
                .GroupBy(a => a.GetName().Name).Select(g => g.First().Location).ToList();
            var parameters = new CompilerParameters() { GenerateInMemory = true };
            parameters.ReferencedAssemblies.AddRange(references.Concat(new[] { "System.Core.dll", "Microsoft.CSharp.dll" }.Where(r => !references.Any(l => l.EndsWith("/" + r)))).ToArray());

            using (var provider = new CSharpCodeProvider())
            {
                var result = provider.CompileAssemblyFromDom(parameters, code.GeneratedCode);
                if (result.Errors.HasErrors)
                {
                    throw new InvalidOperationException("Razor template: " + string.Join("; ", result.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ErrorText)));
                }

                return result.CompiledAssembly.GetType("RazorTemplates.Template");
            }
        }
    }

    /// <summary>
    /// The base of a compiled template: writes its text, with values HTML-encoded.
    /// </summary>
    public abstract class RazorTemplate
    {
        private readonly StringBuilder m_Output = new StringBuilder();

        public dynamic Model { get; set; }

        public abstract void Execute();

        public string Render()
        {
            Execute();

            return m_Output.ToString();
        }

        public void Write(object value)
        {
            m_Output.Append(value is IHtmlString ? ((IHtmlString)value).ToHtmlString() : HttpUtility.HtmlEncode(Convert.ToString(value)));
        }

        public void WriteLiteral(object value)
        {
            m_Output.Append(value);
        }

        /// <summary>
        /// An attribute holding code, e.g. class="@x": left out when all its values are null or it is
        /// one false value; one true value writes the attribute's name (selected="selected").
        /// </summary>
        public void WriteAttribute(string name, PositionTagged<string> prefix, PositionTagged<string> suffix, params AttributeValue[] values)
        {
            if ((values.Length > 0 && values.All(v => v.Value.Value == null)) || (values.Length == 1 && false.Equals(values[0].Value.Value)))
            {
                return;
            }

            if (values.Length == 1 && true.Equals(values[0].Value.Value))
            {
                m_Output.Append(prefix.Value).Append(name).Append(suffix.Value);
                return;
            }

            m_Output.Append(prefix.Value);
            foreach (var value in values)
            {
                m_Output.Append(value.Prefix.Value);
                if (value.Literal)
                {
                    m_Output.Append(value.Value.Value);
                }
                else
                {
                    Write(value.Value.Value);
                }
            }

            m_Output.Append(suffix.Value);
        }
    }
}
