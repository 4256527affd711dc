// Stand-in for the vendor's store, sign-in and billing server (Fenrelin), which cannot be had:
// it serves the store's apps from its data folder and keeps accounts and payments in memory,
// following ../../../shared/server-api.md. It is not the vendor's server.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenrelinServer
{
    public static class Program
    {
        private class Account
        {
            public string Password;
            public bool IsActive;
            public Dictionary<string, string> Invoice;
        }

        private static string dataFolder;
        private static readonly List<JObject> apps = new List<JObject>();
        private static readonly Dictionary<string, byte[]> packages = new Dictionary<string, byte[]>();
        private static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private static readonly List<string> telegrams = new List<string>();
        private static int invoiceCount;

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            dataFolder = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "data"));
            Console.WriteLine("FenrelinServer: a stand-in for the vendor's store, sign-in and billing server.");
            Console.WriteLine("Serving " + dataFolder + " at " + prefix);

            LoadApps();
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            string root = new Uri(prefix).AbsolutePath;
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Substring(root.Length)));
                }
                catch (ObjectDisposedException e)
                {
                    // Mono's listener answers a POST without Content-Length with 411 itself and
                    // closes the response before handing it on; it is left as it is.
                    Console.WriteLine(e.Message);
                    continue;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// Reads every app's app.json, zips its files/ folder and its program into a package whose
        /// entries sit under the app's name, and fills in Icon, InstallerUrl and Hash.
        /// </summary>
        private static void LoadApps()
        {
            foreach (string folder in Directory.GetDirectories(Path.Combine(dataFolder, "apps")).OrderBy(f => f))
            {
                var app = JObject.Parse(File.ReadAllText(Path.Combine(folder, "app.json")));
                string name = (string)app["Name"];
                string program = MakeProgram((string)app["ExeName"], (string)app["ExeVersion"]);
                byte[] package = Zip(Directory.GetFiles(Path.Combine(folder, "files")).Append(program), name);
                Directory.Delete(Path.GetDirectoryName(program), true);
                packages["apps/" + name + "/" + name + ".npkg"] = package;
                app["Icon"] = "apps/" + name + "/" + name + ".png";
                app["InstallerUrl"] = "apps/" + name + "/" + name + ".npkg";
                using (var sha = SHA256.Create())
                {
                    app["Hash"] = BitConverter.ToString(sha.ComputeHash(package)).Replace("-", "").ToLowerInvariant();
                }
                apps.Add(app);
            }
        }

        /// <summary>
        /// Makes the app's program in a temporary folder: a .NET exe named exeName that starts and
        /// exits, and whose file version is version.
        /// </summary>
        private static string MakeProgram(string exeName, string version)
        {
            string folder = Path.Combine(Path.GetTempPath(), "FenrelinServer", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var name = new AssemblyName(Path.GetFileNameWithoutExtension(exeName)) { Version = new Version(version) };
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, folder);
            assembly.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyFileVersionAttribute).GetConstructor(new[] { typeof(string) }), new object[] { version }));
            assembly.DefineVersionInfoResource();
            ModuleBuilder module = assembly.DefineDynamicModule(name.Name, exeName);
            TypeBuilder type = module.DefineType("Program", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            MethodBuilder main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            assembly.SetEntryPoint(main, PEFileKinds.WindowApplication);
            assembly.Save(exeName);
            return Path.Combine(folder, exeName);
        }

        private static byte[] Zip(IEnumerable<string> files, string name)
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create))
                {
                    foreach (string file in files.OrderBy(Path.GetFileName))
                    {
                        var entry = zip.CreateEntry(name + "/" + Path.GetFileName(file));
                        using (var stream = entry.Open())
                        {
                            byte[] bytes = File.ReadAllBytes(file);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                return memory.ToArray();
            }
        }

        private static void Answer(HttpListenerContext context, string path)
        {
            var request = context.Request;
            NameValueCollection form = request.HasEntityBody
                ? HttpUtility.ParseQueryString(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd())
                : new NameValueCollection();
            lock (accounts)
            {
                switch (path)
                {
                    case "meta/Update":
                        Send(context, JsonConvert.SerializeObject(new { Apps = apps }));
                        return;
                    case "Account/Login.php":
                        Account account = SignIn(form["username"], form["password"]);
                        Send(context, account == null ? "Error" : JsonConvert.SerializeObject(Session(form["username"], account)));
                        return;
                    case "Payment/GetLatestBill_V2.php":
                    case "Payment/GetLatestBill2Render.php":
                        Account payer = Find(form["username"], form["password"]);
                        if (payer?.Invoice == null)
                        {
                            Send(context, "Error");
                        }
                        else if (path == "Payment/GetLatestBill_V2.php")
                        {
                            Send(context, JsonConvert.SerializeObject(payer.Invoice));
                        }
                        else
                        {
                            Send(context, File.ReadAllText(Path.Combine(dataFolder, "invoice.html")));
                        }
                        return;
                    case "Telegram.php":
                        telegrams.Add(request.QueryString["text"]);
                        Send(context, "ok");
                        return;
                    case "stub/telegram":
                        Send(context, string.Join("\n", telegrams));
                        return;
                    case "stub/activate":
                        Send(context, Activate(form["username"], form["amount"], form["method"]) ? "ok" : "Error");
                        return;
                }
                if (packages.TryGetValue(path, out byte[] package))
                {
                    Send(context, package);
                    return;
                }
                string file = Path.GetFullPath(Path.Combine(dataFolder, path));
                if (file.StartsWith(dataFolder + Path.DirectorySeparatorChar) && File.Exists(file))
                {
                    Send(context, File.ReadAllBytes(file));
                    return;
                }
                context.Response.StatusCode = 404;
            }
        }

        /// <summary>
        /// The first sign-in of a name registers it; later ones need the same password. An empty
        /// name or password is refused.
        /// </summary>
        private static Account SignIn(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return null;
            }
            if (!accounts.ContainsKey(username))
            {
                accounts[username] = new Account { Password = password };
            }
            return Find(username, password);
        }

        private static Account Find(string username, string password)
        {
            return username != null && accounts.TryGetValue(username, out Account account) && account.Password == password ? account : null;
        }

        private static object Session(string username, Account account)
        {
            return new
            {
                Username = username,
                Password = account.Password,
                account.IsActive,
                GaltarelApps = apps.Select(app => new { Appname = (string)app["Name"], IsLicenced = account.IsActive, IsPaid = account.IsActive })
            };
        }

        /// <summary>
        /// The stand-in's only way to pay, for tests: the account becomes active with every app
        /// licensed and paid, and the payment is recorded as its latest invoice.
        /// </summary>
        private static bool Activate(string username, string amount, string method)
        {
            if (username == null || !accounts.TryGetValue(username, out Account account))
            {
                return false;
            }
            invoiceCount++;
            account.IsActive = true;
            account.Invoice = new Dictionary<string, string>
            {
                { "invoice_number", "INV-" + invoiceCount },
                { "date", DateTime.Now.ToString("yyyy-MM-dd") },
                { "amount", amount },
                { "ref", "REF-" + invoiceCount.ToString("D6") },
                { "method", method },
                { "total", amount },
                { "tin", "TIN-" + invoiceCount.ToString("D6") }
            };
            return true;
        }

        private static void Send(HttpListenerContext context, string text)
        {
            Send(context, Encoding.UTF8.GetBytes(text));
        }

        private static void Send(HttpListenerContext context, byte[] body)
        {
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
