using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using SolsaVex.Services.Authontication;
using StandInPhone;
using Xunit;

// Forms, DependencyService and the app keep process-wide state, so one phone runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolsaVex.Tests
{
    /// <summary>
    /// Runs the real app on the phone stand-in with its own data folder, against the server
    /// stand-in. Fails the test if the app crashed.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        /// <summary>The server stand-in's question banks, as seeded.</summary>
        protected static readonly JsonElement[] SeedQuestions = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")),
            new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).RootElement.GetProperty("Questions").EnumerateArray().ToArray();

        protected readonly string Home = Directory.CreateTempSubdirectory("solsavex-test-").FullName;
        protected Phone Phone;
        protected string Screen;

        protected PhoneTest()
        {
            Server.Start();
        }

        protected string Start(params string[] args)
        {
            Environment.SetEnvironmentVariable("SOLSAVEX_HOME", Home);
            Phone = new Phone();
            return Screen = Phone.Start(args);
        }

        /// <summary>Leaves the app as a user does and starts it again on the same data.</summary>
        protected string Restart(params string[] args)
        {
            Phone.Stop();
            return Start(args);
        }

        protected string Run(string command) => Screen = Phone.Run(command);

        /// <summary>Signs in on the phone's sign-in prompt; returns the member's id.</summary>
        protected string SignIn(string name = "Ana Lee")
        {
            Run("tap sign in");
            Run("answer " + name);
            return B2CAuthService.CurrentUser?.UserIdentifier;
        }

        protected string StartSignedIn(string name)
        {
            Start();
            return SignIn(name);
        }

        public void Dispose()
        {
            Phone?.Stop();
            try { Directory.Delete(Home, true); } catch (IOException) { }
            Assert.Empty(Phone?.Crashes ?? new());
        }
    }

    /// <summary>
    /// The server stand-in on a free loopback port, started once before the first phone: WebManager
    /// reads SOLSAVEX_SERVER_URL once per process.
    /// </summary>
    public static class Server
    {
        static readonly Lazy<string> s_Url = new Lazy<string>(Launch);

        public static string Url => s_Url.Value;

        public static void Start() => _ = Url;

        static string Launch()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Server.dll")}\" --urls {url}")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill(true);
            using var client = new HttpClient();
            for (var wait = Stopwatch.StartNew(); ; Thread.Sleep(500))
            {
                try
                {
                    if (client.GetStringAsync(url + "/api/Course/WekUpServer").Result == "SolsaVex_Server")
                        break;
                }
                catch (AggregateException) when (wait.Elapsed < TimeSpan.FromMinutes(3) && !server.HasExited)
                {
                }
            }
            Environment.SetEnvironmentVariable("SOLSAVEX_SERVER_URL", url);
            return url;
        }
    }
}
