// Stand-in of the toolbox's download server (downloads.example) on 127.0.0.1, reached through HTTP_PROXY: serves its
// folder's files, prints each request and answers the calls of the toolbox, the store and Community Super Units.
// Everyone starts unpaid: only Grant, called by a test's own code, adds an item or downloads; no request can.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Belrerel {

    public class DownloadServer {

        public class Account {
            public List<string> items = new List<string>();
            public int downloads;
        }

        public string folder;
        public int port;
        public int counter;
        public List<string> requests = new List<string>();
        public List<string> dbChecks = new List<string>();
        WebApplication app;
        Dictionary<string, Account> accounts = new Dictionary<string, Account>();

        public static void Main(string[] args) {
            DownloadServer server = new DownloadServer(Path.Combine(AppContext.BaseDirectory, "files"), int.Parse(args[0]));
            Console.WriteLine("Download server stand-in on 127.0.0.1:" + server.port);
            server.app.WaitForShutdown();
        }

        public DownloadServer(string folder, int port) {
            this.folder = folder;
            Directory.CreateDirectory(Path.Combine(folder, "Unity/CSU"));
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            app = builder.Build();
            app.Run(Serve);
            app.Start();
            this.port = new Uri(app.Urls.First()).Port;
        }

        public Account AccountOf(string email) {
            lock (accounts) {
                accounts.TryAdd(email ?? "", new Account());
                return accounts[email ?? ""];
            }
        }

        public void Grant(string email, string item, int downloads) {
            lock (accounts) {
                Account account = AccountOf(email);
                account.items.Add(item);
                account.downloads += downloads;
            }
        }

        async Task Serve(HttpContext context) {
            HttpRequest request = context.Request;
            string path = request.Path.Value;
            lock (requests) {
                requests.Add(request.Method + " " + path + request.QueryString);
                Console.WriteLine(requests.Last());
            }
            IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : null;
            string file = Path.Combine(folder, path.TrimStart('/'));
            string answer;
            lock (accounts) { answer = Reply(path, file, request.Query, form); }
            if (answer != null) {
                await context.Response.WriteAsync(answer);
            } else if (File.Exists(file)) {
                await context.Response.SendFileAsync(file);
            } else {
                context.Response.StatusCode = 404;
            }
        }

        string Reply(string path, string file, IQueryCollection query, IFormCollection form) {
            string units = Path.Combine(folder, "Unity/CSU");
            switch (path) {
                case "/Unity/Counter.php":
                    counter++;
                    return "";
                case "/Unity/BoltDBCheck.php":
                    dbChecks.Add(form["dbCheck"]);
                    return "";
                case "/Unity/CheckDBItems.php":
                    return string.Join(",", AccountOf(query["email"]).items);
                case "/Unity/CheckCloudSpaceAvailable.php":
                    return AccountOf(query["email"]).downloads.ToString();
                case "/Unity/SetDownloadsAvailable.php":
                    Account account = AccountOf(query["email"]);
                    if (account.downloads > 0) { account.downloads--; }
                    return account.downloads.ToString();
                case "/Unity/CSU/list.php":
                    return string.Join(",", Directory.GetFiles(units, "*.asset").Select(Path.GetFileNameWithoutExtension).Order());
                case "/Unity/CSU/upload.php":
                    File.WriteAllText(Path.Combine(units, Path.GetFileName(form["name"]) + ".asset"), form["unit"]);
                    return "";
            }
            if (path.EndsWith("/getversion.php")) { // the file name of the newest version in that folder
                return Directory.GetFiles(Path.GetDirectoryName(file), "*.dll").Select(Path.GetFileName)
                    .OrderBy(f => Version.Parse(Path.GetFileNameWithoutExtension(f))).LastOrDefault() ?? "";
            }
            return null;
        }
    }
}
