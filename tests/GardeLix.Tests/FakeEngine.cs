/*
 * Stands in for the native Burn engine and builds a bootstrapper application on top of it, so
 * tests can drive the GardeLix model without Burn. FakeEngine keeps string and numeric variables
 * in public dictionaries and appends each Plan request to Plans; every other engine call is a
 * no-op, a constant result or a throw. TestBA wraps a real BootstrapperCore Engine around that
 * fake. It then injects the launch action and display into its Command. Tests call Setup before
 * Detect and Plan, which raise the detect and plan callbacks in Burn's order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using GardeLix;
using GardeLix.Model;
using GardeLix.ViewModel;
using BurnCommand = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Command;

namespace GardeLix.Tests
{
    /// <summary>
    /// Test double of the native Burn engine behind BootstrapperCore's Engine: holds variables and
    /// records the Plan/Apply requests; the tests raise the engine's callbacks themselves.
    /// </summary>
    class FakeEngine : IBootstrapperEngine
    {
        /// <summary>
        /// Failure codes returned through the engine interface, as the named constants describe;
        /// callers compare against them rather than throw.
        /// </summary>
        const int E_NOTFOUND = unchecked((int)0x80070490);
        const int E_MOREDATA = unchecked((int)0x800700EA);

        /// <summary>
        /// Public so tests can seed variables before a callback reads them and inspect what the
        /// application wrote back.
        /// </summary>
        public readonly Dictionary<string, string> Strings = new Dictionary<string, string>();
        public readonly Dictionary<string, long> Numbers = new Dictionary<string, long>();
        /// <summary>
        /// One entry per Plan call, in call order, so a test can assert how many plans ran and with
        /// which action.
        /// </summary>
        public readonly List<LaunchAction> Plans = new List<LaunchAction>();

        /// <summary>
        /// Follows the native buffer protocol: cch counts UTF-16 characters including the
        /// terminator. For "abc" with cch 3, cch becomes 4 and E_MOREDATA is returned; the caller
        /// retries with 4 and receives 'a','b','c','\0'. An unknown name returns E_NOTFOUND and
        /// leaves cch unchanged.
        /// </summary>
        public int GetVariableString(string name, IntPtr value, ref int cch)
        {
            string s;
            if (!Strings.TryGetValue(name, out s)) return E_NOTFOUND;
            if (cch <= s.Length) { cch = s.Length + 1; return E_MOREDATA; }
            // Writes the string plus its terminating null into the caller's buffer as UTF-16
            // characters.
            Marshal.Copy((s + "\0").ToCharArray(), 0, value, s.Length + 1);
            return 0;
        }
        /// <summary>
        /// Reads a null-terminated UTF-16 string from the pointer; setting an existing name
        /// overwrites it.
        /// </summary>
        public void SetVariableString(string name, IntPtr value) { Strings[name] = Marshal.PtrToStringUni(value); }
        public int GetVariableNumeric(string name, out long value) { return Numbers.TryGetValue(name, out value) ? 0 : E_NOTFOUND; }
        public void SetVariableNumeric(string name, long value) { Numbers[name] = value; }
        /// <summary>
        /// Uses the same size check as GetVariableString but returns the input unchanged, with no
        /// variable substitution, appended to wzOut.
        /// </summary>
        public int FormatString(string wzIn, StringBuilder wzOut, ref int cch)
        {
            if (cch <= wzIn.Length) { cch = wzIn.Length + 1; return E_MOREDATA; }
            wzOut.Append(wzIn);
            return 0;
        }
        /// <summary>
        /// Every condition evaluates false, whatever its text.
        /// </summary>
        public void EvaluateCondition(string condition, out bool pf) { pf = false; }
        public void Plan(LaunchAction action) { Plans.Add(action); }
        public void Log(LogLevel level, string message) { }
        public void Apply(IntPtr hwndParent) { }
        public void CloseSplashScreen() { }
        public void Detect(IntPtr hwndParent) { }
        public int Elevate(IntPtr hwndParent) { return 0; }
        /// <summary>
        /// Throws, so any code path that escapes a string fails the test instead of getting a
        /// made-up result.
        /// </summary>
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int cch) { throw new NotSupportedException(); }
        public void GetPackageCount(out int count) { count = 0; }
        /// <summary>
        /// Version variables are never found, and setting one stores nothing.
        /// </summary>
        public int GetVariableVersion(string name, out long value) { value = 0; return E_NOTFOUND; }
        public void SetVariableVersion(string name, long value) { }
        public void LaunchApprovedExe(IntPtr hwndParent, string id, string args, int timeout) { }
        public void Quit(int exitCode) { }
        public void SendEmbeddedError(int errorCode, string message, int uiHint, out int result) { result = 0; }
        public void SendEmbeddedProgress(int progress, int overall, out int result) { result = 0; }
        public void SetDownloadSource(string id, string payloadId, string url, string user, string password) { }
        public void SetLocalSource(string id, string payloadId, string path) { }
        public void SetUpdate(string localSource, string downloadSource, long size, UpdateHashType hashType, byte[] hash, int cbHash) { }
    }

    /// <summary>
    /// The bootstrapper application as Burn would hand it over: engine and command set, Run unused.
    /// Setup() builds VBA.Model and the MainViewModel on it, as VBA.Run does before detecting.
    /// </summary>
    class TestBA : BootstrapperApplication
    {
        /// <summary>
        /// Created with the application, so the constructor can seed it before the Engine wraps it.
        /// </summary>
        public FakeEngine Native = new FakeEngine();
        public MainViewModel ViewModel;

        protected override void Run()
        {
        }

        /// <summary>
        /// Engine has no public constructor and the base class exposes no public way to set Engine
        /// or Command, so all are set by reflection. When os64 is false, VersionNT64 stays unset
        /// and lookups of it return E_NOTFOUND.
        /// </summary>
        public TestBA(LaunchAction action, Display display, bool os64 = true)
        {
            const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Instance;
            if (os64) Native.Strings["VersionNT64"] = "603";
            Engine engine = (Engine)Activator.CreateInstance(typeof(Engine), any, null, new object[] { Native }, null);
            typeof(BootstrapperApplication).GetProperty("Engine").SetValue(this, engine);
            // Command is a struct, so its private fields are written into one boxed copy, which is
            // then unboxed. Setting the fields on an unboxed local would change only a temporary
            // copy.
            object command = new BurnCommand();
            typeof(BurnCommand).GetField("action", any).SetValue(command, action);
            typeof(BurnCommand).GetField("display", any).SetValue(command, display);
            typeof(BootstrapperApplication).GetProperty("Command").SetValue(this, (BurnCommand)command);
        }

        /// <summary>
        /// Assigns the static VBA.Model, replacing any model an earlier test left, then builds the
        /// view model; returns this so construction and setup chain in one expression.
        /// </summary>
        public TestBA Setup()
        {
            typeof(VBA).GetProperty("Model").SetValue(null, new BAModel(this));
            ViewModel = new MainViewModel();
            return this;
        }

        /// <summary>
        /// Runs Burn's detect callbacks: bundle state, then each present package. DetectComplete is
        /// left out: its body calls Dispatcher.Invoke(Action), which Mono's WindowsBase lacks.
        /// </summary>
        public void Detect(bool installed, params string[] presentIds)
        {
            // The callback methods are explicit interface implementations, so they are reached
            // through the interface.
            IBootstrapperApplication ba = this;
            ba.OnDetectBegin(installed, presentIds.Length);
            // Each listed id reports success status 0 and Present; packages not listed get no
            // callback at all.
            foreach (string id in presentIds) ba.OnDetectPackageComplete(id, 0, PackageState.Present);
        }

        /// <summary>Runs Burn's plan callbacks and returns the state requested for each package.</summary>
        public Dictionary<string, RequestState> Plan(params string[] ids)
        {
            IBootstrapperApplication ba = this;
            ba.OnPlanBegin(ids.Length);
            var states = new Dictionary<string, RequestState>();
            foreach (string id in ids)
            {
                // Each package starts with Present; whatever the handlers leave in the ref
                // argument is recorded. A repeated id keeps only its last result.
                RequestState state = RequestState.Present;
                ba.OnPlanPackageBegin(id, ref state);
                states[id] = state;
            }
            return states;
        }
    }
}
