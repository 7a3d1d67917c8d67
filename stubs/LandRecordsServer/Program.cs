// Stand-in for the land-records web service and the app-version service that quateVio calls:
// one endpoint per HitServices call plus App.update's version check, every answer computed from data.json.
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LandRecordsServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--urls");
            Server.Start(i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5080").WaitForShutdown();
        }
    }

    public static class Server
    {
        static JsonNode data;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        // A blank light-grey PNG, the map placeholder.
        static readonly byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAMCAAAAABOjGJdAAAAD0lEQVR42mN4jQYYhq4AAD5msEGNCLebAAAAAElFTkSuQmCC");

        public static WebApplication Start(string url)
        {
            data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            var app = builder.Build();

            app.MapGet("/api/districts", () => Json(Rows("districts").Select(r => new { districtcode = r[0], districtNameEng = r[1], districtNameLocal = r[2] })));
            app.MapGet("/api/tehsils", () => Json(Rows("tehsils").Select(r => new { districtcode = r[0], tehsilcode = r[1], tehsilNameEng = r[2], tehsilNameLocal = r[3] })));
            app.MapGet("/api/villages", (HttpRequest q) =>
            {
                string d = Q(q, "districtcode"), t = Q(q, "tehsilcode");
                if (!Rows("tehsils").Any(r => r[0] == d && (t == "99" || r[1] == t))) return Results.NotFound();
                return Json(Rows("villages").Where(r => r[0] == d && (t == "99" || r[1] == t))
                    .Select(r => new { districtcode = r[0], tehsilcode = r[1], villagecode = r[2], villagename = r[3], villagenamelocal = r[4] }));
            });
            app.MapGet("/api/jamabandiyears", (HttpRequest q) => Village(q) == null ? Results.NotFound()
                : Json(Jams(q).Select(j => S(j, "y")).OrderDescending().Select(y => new { jyear = y })));
            app.MapGet("/api/khewats", (HttpRequest q) => List(q, "khewats", r => new { KValue = KhewatCode(S(r, "khewat")), KName = S(r, "khewat") }));
            app.MapGet("/api/khatonis", (HttpRequest q) => List(q, "khatonis", r => new { KValue = S(r, "khatoni") + "00", KName = S(r, "khatoni") }));
            app.MapGet("/api/khasras", (HttpRequest q) => List(q, "khasras", r => new { KValue = S(r, "khasra"), KName = S(r, "khasra") }));
            app.MapGet("/api/shajranames", (HttpRequest q) => List(q, "owners", r => r));
            app.MapGet("/api/ownersbyname", (HttpRequest q) =>
            {
                string d = Q(q, "districtcode"), t = Q(q, "tehsilcode"), v = Q(q, "villagecode"), y = Q(q, "jyear"), n = Q(q, "name").ToLower(), type = Q(q, "searchtype");
                if (!Rows("tehsils").Any(r => r[0] == d && r[1] == t)) return Results.NotFound();
                // No village means every village of the tehsil, no year the latest year of each.
                return Json(from vil in Rows("villages").Where(r => r[0] == d && r[1] == t && (v == "" || r[2] == v))
                            let jams = Jams(d, t, vil[2]).ToList()
                            from j in jams.Where(j => S(j, "y") == (y != "" ? y : jams.Max(x => S(x, "y"))))
                            from o in j["owners"].AsArray()
                            let name = S(o, "name").ToLower()
                            where type == "1" ? name.StartsWith(n) : type == "2" ? name.EndsWith(n) : name.Contains(n)
                            select new { JYear = S(j, "y"), VillCode = vil[2], VillName = vil[3], family = S(o, "family"), khewats = S(o, "khewats"), name = S(o, "name"), owner = S(o, "owner"), newkhewat = "" });
            });
            app.MapGet("/api/jamabandi", (HttpRequest q) => Record(q) is var r && r.j == null ? Results.NotFound() : Json(View(q, r)));
            app.MapGet("/api/jamabandipdf", (HttpRequest q) => Record(q).j == null ? Results.NotFound() : Json(new { url = Url(q, "/pdf/jamabandi") }));
            app.MapGet("/pdf/jamabandi", (HttpRequest q) => Record(q) is var r && r.j == null ? Results.NotFound() : Results.File(Pdf(Lines(q, r)), "application/pdf"));
            app.MapGet("/api/shajrapdf", (HttpRequest q) => Family(q).Any() ? Json(new { url = Url(q, "/pdf/shajra") }) : Results.NotFound());
            app.MapGet("/pdf/shajra", (HttpRequest q) => Family(q) is var f && !f.Any() ? Results.NotFound()
                : Results.File(Pdf(new[] { "Shajra Nasab, family " + Q(q, "familyid"), Place(q) }.Concat(f.Select(o => S(o, "name") + "   khewats: " + S(o, "khewats")))), "application/pdf"));
            app.MapGet("/api/mapexists", (HttpRequest q) => Map(q) is var k && k == null ? Results.NotFound()
                : Json(new { mapexists = "True", mapstage = S(k, "map"), mapimage = Convert.ToBase64String(png), ImageAsPerScaleURL = Url(q, "/map/scaled") }));
            app.MapGet("/map/scaled", (HttpRequest q) => Map(q) == null ? Results.NotFound() : Results.File(png, "image/png"));
            app.MapGet("/api/digitisedvillage", (HttpRequest q) =>
            {
                var g = data["digitised"].AsArray().FirstOrDefault(x => S(x, "d") == Q(q, "districtcode") && S(x, "t") == Q(q, "tehsilcode") && S(x, "v") == Q(q, "villagecode"));
                return g == null ? Results.NotFound() : Json(new[] { new { jamshj = string.Join(", ", Jams(q).Select(j => S(j, "y")).Order()),
                    MapLatest = S(g, "MapLatest"), MapSettlement = S(g, "MapSettlement"), MapConsolidation = S(g, "MapConsolidation") } });
            });
            app.MapGet("/MyDiary/MobileAppVersions.svc/GetAppVersion", (HttpRequest q) =>
            {
                var v = data["versions"].AsArray().Where(x => S(x, "Platform") == Q(q, "Platform") && S(x, "packageid") == Q(q, "packageid"))
                    .Select(x => new { VersionNumber = S(x, "VersionNumber"), Mandatory = S(x, "Mandatory"), WhatsNew = S(x, "WhatsNew"), Url = S(x, "Url") }).ToList();
                return Results.Json(new { message = new { status = v.Any() ? "200" : "404" }, appVersionDetails = v }, options, statusCode: v.Any() ? 200 : 404);
            });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static IResult Json(object o) => Results.Json(o, options);
        static string Q(HttpRequest q, string k) => q.Query[k].ToString();
        static string S(JsonNode n, string k) => (string)n[k] ?? "";
        static IEnumerable<string[]> Rows(string k) => data[k].AsArray().Select(r => r.AsArray().Select(x => (string)x).ToArray());
        static string[] Village(HttpRequest q) => Rows("villages").FirstOrDefault(r => r[0] == Q(q, "districtcode") && r[1] == Q(q, "tehsilcode") && r[2] == Q(q, "villagecode"));
        static IEnumerable<JsonNode> Jams(string d, string t, string v) => data["jamabandis"].AsArray().Where(j => S(j, "d") == d && S(j, "t") == t && S(j, "v") == v);
        static IEnumerable<JsonNode> Jams(HttpRequest q) => Jams(Q(q, "districtcode"), Q(q, "tehsilcode"), Q(q, "villagecode"));
        static JsonNode Jam(HttpRequest q) => Jams(q).FirstOrDefault(j => S(j, "y") == Q(q, "jyear"));
        static IResult List(HttpRequest q, string k, Func<JsonNode, object> row) => Jam(q) is JsonNode j ? Json(j[k].AsArray().Select(row)) : Results.NotFound();
        static List<JsonNode> Family(HttpRequest q) => Jam(q)?["owners"].AsArray().Where(o => S(o, "family") == Q(q, "familyid")).ToList() ?? new List<JsonNode>();
        static JsonNode Map(HttpRequest q) => Jam(q)?["khasras"].AsArray().FirstOrDefault(k => S(k, "khasra") == Q(q, "khasra") && S(k, "map") != "");
        static IEnumerable<JsonNode> Khasras(JsonNode j, JsonNode khatoni) => j["khasras"].AsArray().Where(k => S(k, "khatoni") == S(khatoni, "khatoni"));
        static string Url(HttpRequest q, string path) => q.Scheme + "://" + q.Host + path + q.QueryString;
        static string Place(HttpRequest q) => "Village " + Village(q)[3] + ", tehsil " + Rows("tehsils").First(r => r[0] == Q(q, "districtcode") && r[1] == Q(q, "tehsilcode"))[2]
            + ", district " + Rows("districts").First(r => r[0] == Q(q, "districtcode"))[1] + ", jamabandi " + Q(q, "jyear");
        static string Sum(IEnumerable<JsonNode> khasras) => khasras.Sum(k => decimal.Parse(S(k, "rakba"), CultureInfo.InvariantCulture)).ToString("0.0000", CultureInfo.InvariantCulture);

        // Khewat "12/3" has code 1203 (number*100+sub), "12" has 1200.
        static string KhewatCode(string n)
        {
            var p = n.Split('/');
            return (int.Parse(p[0]) * 100 + (p.Length > 1 ? int.Parse(p[1]) : 0)).ToString();
        }

        // A code names a number or its code, also with "00" appended (as saved records rebuild it); "9999" is unused.
        static bool Is(string c, string n, string code) => c == n || c == code || c.EndsWith("00") && (c[..^2] == n || c[..^2] == code);
        static bool Used(string c) => c != "" && c != "9999";

        // The record named by the first used code (khewat, khatauni, khasra): its khewat and the khataunis it holds.
        static (JsonNode j, JsonNode khewat, List<JsonNode> khatonis) Record(HttpRequest q)
        {
            var j = Jam(q);
            if (j == null) return default;
            string kw = Q(q, "khewatcode"), kt = Q(q, "khatonicode"), ks = Q(q, "khasracode");
            var khewat = Used(kw) ? j["khewats"].AsArray().FirstOrDefault(k => Is(kw, S(k, "khewat"), KhewatCode(S(k, "khewat")))) : null;
            var khatonis = j["khatonis"].AsArray().Where(t => khewat != null ? S(t, "khewat") == S(khewat, "khewat")
                : Used(kt) ? Is(kt, S(t, "khatoni"), S(t, "khatoni") + "00") : Used(ks) && Khasras(j, t).Any(k => S(k, "khasra") == ks)).ToList();
            khewat ??= j["khewats"].AsArray().FirstOrDefault(k => khatonis.Any(t => S(t, "khewat") == S(k, "khewat")));
            return khewat == null ? default : (j, khewat, khatonis);
        }

        static object View(HttpRequest q, (JsonNode j, JsonNode khewat, List<JsonNode> khatonis) r)
        {
            string kw = S(r.khewat, "khewat");
            var all = r.j["khatonis"].AsArray().Where(t => S(t, "khewat") == kw).SelectMany(t => Khasras(r.j, t)).ToList();
            var totals = all.GroupBy(k => S(k, "namchah")).Select(g => (kind: g.Key, area: Sum(g))).Append(("Total", Sum(all)));
            return new
            {
                ViewJamabandi = new[] { new { Hissa = "", PortDate = S(r.j, "PortDate"), areaUnit = S(r.j, "areaUnit"),
                    district = Rows("districts").First(d => d[0] == Q(q, "districtcode"))[1], hadbast = S(r.j, "hadbast"), jamYear = S(r.j, "y"), kanoongo = S(r.j, "kanoongo"),
                    patwar = S(r.j, "patwar"), tehsil = Rows("tehsils").First(t => t[0] == Q(q, "districtcode") && t[1] == Q(q, "tehsilcode"))[2], village = Village(q)[3] } },
                ViewKhewat = totals.Select((g, i) => new { khewat = kw, NamMalik = S(r.khewat, "NamMalik"), NamPati = S(r.khewat, "NamPati"), Mutabla = S(r.khewat, "Mutabla"),
                    kafiyat = S(r.khewat, "kafiyat"), gTotal1 = g.Item1, gTotal2 = g.Item2, gTotalOrder = (i + 1).ToString() }),
                ViewKhatauni = r.khatonis.Select(t => new { cultivator = S(t, "cultivator"), khatoni = S(t, "khatoni"), khewat = S(t, "khewat"), lagaan = S(t, "lagaan"), oldkhatoni = "", khataunitext = "" }),
                ViewKhasra = r.khatonis.SelectMany(t => Khasras(r.j, t).Select(k => new { khasra = S(k, "khasra"), khasrahaal = S(k, "khasra"), khatoni = S(t, "khatoni"), khewat = S(t, "khewat"),
                    namchah = S(k, "namchah"), rakba = S(k, "rakba"), totalkh = "", totalrkh = "" })
                    .Append(new { khasra = "", khasrahaal = "", khatoni = S(t, "khatoni"), khewat = S(t, "khewat"), namchah = "Total", rakba = "", totalkh = Khasras(r.j, t).Count().ToString(), totalrkh = Sum(Khasras(r.j, t)) }))
            };
        }

        static IEnumerable<string> Lines(HttpRequest q, (JsonNode j, JsonNode khewat, List<JsonNode> khatonis) r)
        {
            yield return "Jamabandi, hadbast " + S(r.j, "hadbast") + ", area in " + S(r.j, "areaUnit");
            yield return Place(q);
            yield return "Khewat " + S(r.khewat, "khewat") + ": " + S(r.khewat, "NamMalik");
            yield return "Pati " + S(r.khewat, "NamPati") + ", mutabla " + S(r.khewat, "Mutabla") + ", kafiyat " + S(r.khewat, "kafiyat").Replace("$", "; ");
            foreach (var t in r.khatonis)
            {
                yield return "Khatauni " + S(t, "khatoni") + ": " + S(t, "cultivator") + ", lagaan " + S(t, "lagaan");
                foreach (var k in Khasras(r.j, t)) yield return "   Khasra " + S(k, "khasra") + "   " + S(k, "namchah") + "   " + S(k, "rakba");
            }
        }

        // A one-page PDF showing the lines in Helvetica.
        static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = new StringBuilder("BT /F1 10 Tf 14 TL 40 810 Td");
            foreach (var l in lines) text.Append(" (" + new string(l.Where(c => c >= ' ' && c < 127).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '");
            text.Append(" ET");
            string[] objects = { "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]/Resources<</Font<</F1 4 0 R>>>>/Contents 5 0 R>>",
                "<</Type/Font/Subtype/Type1/BaseFont/Helvetica>>", "<</Length " + text.Length + ">>\nstream\n" + text + "\nendstream" };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var o in offsets) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<</Size ").Append(objects.Length + 1).Append("/Root 1 0 R>>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

    }
}
