// Stand-in for the rendering portal, its upload and result endpoints, and its renderer: a server that
// cannot be had here. It answers every call of the client from state kept in memory; users, the
// minimum client version, notices and messages come from portal.json beside it. The "renderer"
// turns an order whose upload is complete into a small text result listing each uploaded file.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
var data = JsonSerializer.Deserialize<PortalData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "portal.json")), options);
var state = new object();
var sessions = new Dictionary<string, string>();
var orders = new List<Order>();
var blobs = new Dictionary<string, Blob>();
int sequence = 0;

var app = WebApplication.CreateBuilder(args).Build();
app.Run(async ctx =>
{
    string path = ctx.Request.Path.Value;
    JsonNode body = null;
    IFormCollection form = null;
    byte[] part = null;
    if (ctx.Request.HasJsonContentType())
    {
        body = JsonNode.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
    }
    else if (ctx.Request.HasFormContentType)
    {
        form = await ctx.Request.ReadFormAsync();
        if (form.Files["file"] is IFormFile file)
        {
            using var stream = new MemoryStream();
            await file.CopyToAsync(stream);
            part = stream.ToArray();
        }
    }

    object answer;
    lock (state)
    {
        string nickname = null;
        if (ctx.Request.Cookies.TryGetValue("JSESSIONID", out string sid))
        {
            sessions.TryGetValue(sid, out nickname);
        }
        if (path == "/portal/client!clientLogin.action")
        {
            answer = Login(body);
        }
        else if (path.StartsWith("/stub/"))
        {
            // Controls for the tests: end every session, or change the minimum client version.
            if (path == "/stub/endSessions") sessions.Clear();
            else data.minVersion = path["/stub/minVersion/".Length..];
            answer = new { status = "00" };
        }
        else if (nickname == null)
        {
            ctx.Response.StatusCode = 401;
            return;
        }
        else
        {
            answer = Serve(path, ctx.Request.Method, nickname, sid, body, form, part);
        }
    }
    if (answer == null)
    {
        ctx.Response.StatusCode = 404;
    }
    else if (answer is string text)
    {
        await ctx.Response.WriteAsync(text);
    }
    else
    {
        await ctx.Response.WriteAsJsonAsync(answer);
    }
});
app.Run();

object Login(JsonNode body)
{
    User user = data.users.FirstOrDefault(u => u.nickname == (string)body?["nickname"]);
    if (user == null || user.password != (string)body["password"])
        return new { status = "02" };
    if (VersionOf((string)body["client_version"]) < VersionOf(data.minVersion))
        return new { status = "01", detail = "客户端版本过低，请下载 " + data.minVersion + " 以上的版本。" };
    if (user.frozen)
        return new { status = "04" };
    string key = Guid.NewGuid().ToString("N");
    sessions[key] = user.nickname;
    return new { status = "00", key, user.nickname };
}

object Serve(string path, string method, string nickname, string sid, JsonNode body, IFormCollection form, byte[] part)
{
    User user = data.users.First(u => u.nickname == nickname);
    List<Order> mine = orders.Where(o => o.nickname == nickname).Reverse().ToList();
    Order order = mine.FirstOrDefault(o => o.trans_id == ((string)body?["trans_id"] ?? path[(path.LastIndexOf('/') + 1)..]));
    int page = (int?)body?["page"] ?? 1, rows = (int?)body?["rows"] ?? 10;
    switch (path)
    {
        case "/portal/client!clientlogout.action":
            sessions.Remove(sid);
            return new { status = "00" };
        case "/portal/client!applyDD.action":
            if (user.balance <= 0)
                return new { status = "01" };
            order = new Order { trans_id = "DD" + DateTime.Now.ToString("yyyyMMddHHmmss") + ++sequence, nickname = nickname, status = "上传中" };
            orders.Add(order);
            return new { status = "00", order.trans_id };
        case "/portal/client!queryMission.action":
            return new { total = mine.Count, rows = mine.Skip((page - 1) * rows).Take(rows).Select(o => new { o.trans_id, o.status }) };
        case "/portal/client!showMission.action":
            return order == null ? null : new { order.trans_id, order.status };
        case "/portal/client!cancleDD.action":
            if (order == null)
                return new { status = "01" };
            order.status = "已取消";
            return new { status = "00" };
        case "/portal/client!getAccount.action":
            return new { user.nickname, user.balance };
        case "/portal/client!querynotice.action":
            return new { total = data.notices.Count, rows = data.notices.Skip((page - 1) * rows).Take(rows) };
        case "/portal/client!queryMessage.action":
            List<Message> messages = data.messages.Where(m => m.nickname == nickname).ToList();
            return new { total = messages.Count, rows = messages.Skip((page - 1) * rows).Take(rows).Select(m => new { m.id, m.title, m.content }) };
        case "/portal/client!delMessage.action":
            return new { status = data.messages.RemoveAll(m => m.nickname == nickname && m.id == (int?)body?["id"]) > 0 ? "00" : "01" };
        case "/portal/client!uploadOver.action":
            return Complete(order);
        case "/portal/upload/part":
            return Store(mine, form, part);
        case "/portal/result/list":
            return mine.Where(o => o.result != null).Select(o => new { o.trans_id, url = "portal/result/file/" + o.trans_id, name = o.trans_id + ".txt" });
    }
    if (path.StartsWith("/portal/upload/check/"))
    {
        string sha1 = path["/portal/upload/check/".Length..];
        blobs.TryGetValue(sha1, out Blob blob);
        bool exist = blob != null && blob.stored == blob.data.Length && Sha1(blob.data, blob.stored) == sha1;
        return new { exist, seek = exist ? "0" : (blob?.stored ?? 0).ToString() };
    }
    if (path.StartsWith("/portal/upload/path/"))
        return order == null ? null : new { did = "P" + order.trans_id };
    if (path.StartsWith("/portal/upload/complete/"))
        return Complete(order);
    if (path.StartsWith("/portal/result/file/"))
        return order?.result;
    if (path.StartsWith("/portal/result/") && method == "DELETE" && order != null)
    {
        order.result = null;
        return new { status = "00" };
    }
    return null;
}

// Writes one chunk (start..finish) into the file for its sha1 and registers the file with the order.
object Store(List<Order> mine, IFormCollection form, byte[] part)
{
    Order order = mine.FirstOrDefault(o => "P" + o.trans_id == form["pid"]);
    if (order == null)
        return null;
    string sha1 = form["sha1"];
    if (part != null)
    {
        long start = long.Parse(form["start"]), finish = long.Parse(form["finish"]);
        if (!blobs.TryGetValue(sha1, out Blob blob))
            blobs[sha1] = blob = new Blob { data = new byte[long.Parse(form["size"])] };
        Array.Copy(part, 0, blob.data, start, Math.Min(part.Length, finish - start));
        if (start <= blob.stored)
            blob.stored = Math.Max(blob.stored, finish);
    }
    string absolutepath = form["absolutepath"];
    if (!order.files.Any(f => f.sha1 == sha1 && f.path == absolutepath))
        order.files.Add(new OrderFile { sha1 = sha1, path = absolutepath });
    return new { status = "00" };
}

// The stand-in renderer: the result lists each uploaded file with the size and sha1 of its stored bytes.
object Complete(Order order)
{
    if (order == null)
        return null;
    order.status = "渲染完成";
    order.result = string.Concat(order.files.Select(f =>
    {
        blobs.TryGetValue(f.sha1, out Blob blob);
        return f.path + "\t" + (blob?.stored ?? 0) + "\t" + (blob == null ? "" : Sha1(blob.data, blob.stored)) + "\n";
    }));
    return new { status = "00" };
}

static string Sha1(byte[] bytes, long length) => Convert.ToHexString(SHA1.HashData(bytes.AsSpan(0, (int)length))).ToLowerInvariant();

static Version VersionOf(string text) =>
    Version.TryParse(new string((text ?? "").TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()), out Version v) ? v : new Version(0, 0);

class PortalData
{
    public string minVersion { get; set; }
    public List<User> users { get; set; }
    public List<Notice> notices { get; set; }
    public List<Message> messages { get; set; }
}

class User
{
    public string nickname { get; set; }
    public string password { get; set; }
    public bool frozen { get; set; }
    public decimal balance { get; set; }
}

class Notice
{
    public string title { get; set; }
    public string content { get; set; }
}

class Message
{
    public int id { get; set; }
    public string nickname { get; set; }
    public string title { get; set; }
    public string content { get; set; }
}

class Order
{
    public string trans_id;
    public string nickname;
    public string status;
    public string result;
    public List<OrderFile> files = new List<OrderFile>();
}

class OrderFile
{
    public string sha1;
    public string path;
}

class Blob
{
    public byte[] data;
    public long stored;
}
