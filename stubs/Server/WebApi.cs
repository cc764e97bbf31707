// Stand-in for the game's web API backend: accounts, tokens, wallets, products and payments,
// held in memory from data.json (with a state file, the accounts outlast a restart). JSON in and out; a request with a token it does not know gets
// a 401 with a plain-text body. Payments are a billing service: a charge gives a payment page
// address and credits nothing.
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server;

public class Account
{
    public int id, level, score, usdt, taldavio;
    public string name, email, password;
    public List<int> products = new();
    public List<string> tokens = new();
}

public class Product
{
    public int id, min_level, usdt_price, taldavio_price;
    public string name, description;
}

public class WebApi
{
    readonly HttpListener listener = new();
    readonly List<Account> accounts;
    readonly List<Product> products;
    readonly string prefix, stateFile;
    int nextId = 1000;

    public WebApi(int port, string dataFile, string stateFile = null)
    {
        var data = JObject.Parse(File.ReadAllText(dataFile));
        this.stateFile = stateFile;
        accounts = (stateFile != null && File.Exists(stateFile) ? JArray.Parse(File.ReadAllText(stateFile)) : data["accounts"]).ToObject<List<Account>>();
        nextId = Math.Max(nextId, accounts.Max(a => a.id));
        products = data["products"].ToObject<List<Product>>();
        prefix = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(prefix);
    }

    /// <summary>What the game sets as ServerHandler.Serveraddsress.</summary>
    public string Address => prefix + "api/";

    public void Start()
    {
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch { return; }
                _ = Task.Run(() => Serve(context));
            }
        });
    }

    public void Stop()
    {
        listener.Close();
        if (stateFile != null) lock (accounts) File.WriteAllText(stateFile, JsonConvert.SerializeObject(accounts));
    }

    void Serve(HttpListenerContext context)
    {
        int status;
        string body, type = "application/json";
        try
        {
            string text = new StreamReader(context.Request.InputStream).ReadToEnd();
            lock (accounts) (status, body) = Route(context.Request, text);
            if (status == 401) type = "text/plain";
        }
        catch (Exception e)
        {
            (status, body) = (500, JsonConvert.SerializeObject(new { message = e.Message }));
        }
        var bytes = Encoding.UTF8.GetBytes(body);
        context.Response.StatusCode = status;
        context.Response.ContentType = type;
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    static (int, string) Json(int status, object value) => (status, JsonConvert.SerializeObject(value));

    (int, string) Route(HttpListenerRequest request, string text)
    {
        string path = request.Url.AbsolutePath.TrimEnd('/');
        path = path.StartsWith("/api/") ? path.Substring(5) : path.TrimStart('/');
        string method = request.HttpMethod;
        if (method == "POST" && path == "auth/login") return Login(Fields(text));

        string auth = request.Headers["Authorization"] ?? "";
        string token = auth.StartsWith("Bearer ") ? auth.Substring(7).Trim() : "";
        var user = accounts.FirstOrDefault(a => token != "" && a.tokens.Contains(token));
        if (user == null) return (401, "Unauthorized");

        if (method == "GET" && path == "own") return Json(200, new { data = Profile(user) });
        if (method == "PUT" && path == "own") return UpdateOwn(user, Fields(text));
        if (method == "GET" && path == "own/wallets") return Json(200, new { data = Wallets(user) });
        if (method == "GET" && path == "own/products")
            return Json(200, new { data = products.Where(p => user.products.Contains(p.id)).Select(ProductJson) });
        if (method == "POST" && path == "own/wallets/charge") return Charge(Fields(text));
        var parts = path.Split('/');
        if (method == "POST" && parts.Length == 3 && parts[0] == "products" && parts[2] == "buy") return Buy(user, parts[1]);
        return Json(404, new { message = "not found" });
    }

    /// <summary>A body sent as JSON, or as a form.</summary>
    static Dictionary<string, string> Fields(string text)
    {
        text = text.Trim();
        if (text.StartsWith("{"))
            return JObject.Parse(text).Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.Null ? null : p.Value.ToString());
        return text.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split('=', 2))
            .ToDictionary(f => Uri.UnescapeDataString(f[0]), f => f.Length > 1 ? Uri.UnescapeDataString(f[1].Replace('+', ' ')) : "");
    }

    (int, string) Login(Dictionary<string, string> fields)
    {
        string email = fields.GetValueOrDefault("email") ?? "", password = fields.GetValueOrDefault("password") ?? "";
        Account user;
        if (email == "" && password == "")
        {
            int id = ++nextId;
            user = new Account { id = id, name = "Guest" + id, email = "", password = "", level = 1, usdt = 0, taldavio = 0 };
            accounts.Add(user);
        }
        else
        {
            user = accounts.FirstOrDefault(a => a.email == email && a.password == password);
            if (user == null) return Json(401, new { message = "User not found" });
        }
        string token = Guid.NewGuid().ToString("N");
        user.tokens.Add(token);
        return Json(200, new { Data = new { ID = user.id, Name = user.name, user.email, score = user.score.ToString(), level = user.level.ToString(), token } });
    }

    static object Profile(Account u) => new { u.id, u.name, u.email, u.score, u.level, role = "user", profile_path = (string)null, profile_url = new { } };

    object Wallets(Account u)
    {
        var owner = new { u.id, u.name, u.email, u.level, u.score, role = "user" };
        return new object[] { new { id = u.id * 10, coin = u.usdt, type = "usdt", user = owner }, new { id = u.id * 10 + 1, coin = u.taldavio, type = "taldavio", user = owner } };
    }

    static object ProductJson(Product p) => new { p.id, p.name, p.min_level, p.usdt_price, p.taldavio_price, p.description, image_path = "", image_url = "" };

    (int, string) UpdateOwn(Account user, Dictionary<string, string> fields)
    {
        if (!string.IsNullOrEmpty(fields.GetValueOrDefault("name"))) user.name = fields["name"];
        if (!string.IsNullOrEmpty(fields.GetValueOrDefault("email"))) user.email = fields["email"];
        if (!string.IsNullOrEmpty(fields.GetValueOrDefault("password"))) user.password = fields["password"];
        return Json(200, new { data = Profile(user) });
    }

    (int, string) Buy(Account user, string productId)
    {
        var product = products.FirstOrDefault(p => p.id.ToString() == productId);
        if (product == null) return Json(404, new { message = "no such product" });
        if (user.products.Contains(product.id)) return Json(409, new { message = "already owned" });
        if (user.usdt < product.usdt_price || user.taldavio < product.taldavio_price)
            return Json(422, new { message = "not enough coins", wallet = new { usdt = product.usdt_price, taldavio = product.taldavio_price } });
        user.usdt -= product.usdt_price;
        user.taldavio -= product.taldavio_price;
        user.products.Add(product.id);
        return Json(200, new { data = ProductJson(product) });
    }

    (int, string) Charge(Dictionary<string, string> fields)
    {
        string code = Guid.NewGuid().ToString("N").Substring(0, 12);
        string url = prefix + "pay/" + code + "?amount=" + fields.GetValueOrDefault("amount") + "&type=" + fields.GetValueOrDefault("type");
        return Json(200, new { payment = new { code, url } });
    }
}
