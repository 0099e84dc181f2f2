// Stand-in of the company's loyalty web API: the routes that the app's SharedClient calls, each doing its work on one
// JSON data file (--data FILE, copied from seed.json when missing, each change written back), and Images/{file}.
// Run alone: dotnet run --project stubs/WebApi -- --urls http://127.0.0.1:5080 --data "$PWD/webapi.json"
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

WebApiStandIn.Create(args).Run();

public static class WebApiStandIn
{
    // The passphrase that the app's StaticUtilities.Encrypt and Decrypt use
    const string Passphrase = "YOUR_ENCRYPTION_PASSPHRASE";

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        string file = builder.Configuration["data"] ?? "webapi.json";
        if (!File.Exists(file)) File.Copy(Path.Combine(AppContext.BaseDirectory, "seed.json"), file);
        var data = JsonNode.Parse(File.ReadAllText(file));

        // Runs a change on the data under one lock and writes it back
        JsonNode Change(Func<JsonNode> work)
        {
            lock (data)
            {
                var result = work();
                File.WriteAllText(file, data.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
                return result;
            }
        }
        JsonArray Table(string name) => data[name].AsArray();
        IEnumerable<JsonNode> Where(string table, string field, string value) => Table(table).Where(r => (string)r[field] == value);
        JsonNode Row(string table, string field, string value) => Where(table, field, value).FirstOrDefault();
        JsonNode Copy(JsonNode node) => node?.DeepClone();
        JsonNode Insert(string table, JsonNode row)
        {
            row["Id"] = Table(table).Count + 1;
            Table(table).Add(row);
            return row["Id"].DeepClone();
        }
        int Mark(string xid, string flag)
        {
            var message = Row("Messages", "XID", xid);
            if (message == null || (bool)message["Deleted"]) return 0;
            message[flag] = true;
            return 1;
        }

        var api = app.MapGroup("/MobileApp");

        // The card routes take {RequestObject: Encrypt(json)} and answer a JSON string of the encrypted JSON
        void MapEncrypted(string route, Func<JsonNode, object> work) => api.MapPost(route, async (HttpRequest request) =>
        {
            var body = await JsonNode.ParseAsync(request.Body);
            var answer = work(JsonNode.Parse(Crypt((string)body["RequestObject"], false)));
            return Results.Content("\"" + Crypt(JsonSerializer.Serialize(answer), true) + "\"", "application/json");
        });
        MapEncrypted("ValidateCardMemberUserRizurBunker", r =>
        {
            var card = Where("Cards", "CardNumber", (string)r["CardNumber"]).FirstOrDefault(c => (string)c["Password"] == (string)r["Password"]);
            return new { CardID = (string)card?["CardID"] ?? "0", CardNumber = (string)card?["CardNumber"] ?? "", CurrentPoints = (string)card?["Points"] ?? "" };
        });
        MapEncrypted("GetCardPointsRizurBunker", r =>
        {
            var card = Row("Cards", "CardID", (string)r["CardID"]);
            return new { CardID = (string)r["CardID"], CardNumber = (string)card?["CardNumber"] ?? "", CurrentPoints = (string)card?["Points"] ?? "-1" };
        });
        MapEncrypted("SelectCardMemberClubsRizurBunker", r => Copy(Row("Cards", "CardID", (string)r["CardID"])?["Clubs"]) ?? new JsonArray());

        api.MapPost("GetDealsByCompanyId", (JsonObject r) => Where("Promotions", "CompanyXID", (string)r["CompanyXID"])
            .Where(p => string.IsNullOrEmpty((string)r["LocationXID"]) || string.IsNullOrEmpty((string)p["LocationXID"]) || (string)p["LocationXID"] == (string)r["LocationXID"])
            .Select(Copy));
        api.MapPost("SelectPromotionForMessageDetailByXID", (JsonObject r) => Copy(Row("Promotions", "XID", (string)r["PromotionXID"])));
        api.MapPost("UpdatePromotionUsage", (JsonObject r) => Change(() => Insert("PromotionUsages", r)));
        api.MapPost("UpdateTableCouponUsage", (JsonObject r) => Change(() => Insert("CouponUsages", r)));
        api.MapPost("InsertEmail", (JsonObject r) => Change(() => Insert("Emails", r)));

        // Devices are upserted by DeviceId; what a request leaves out (null) stays as it was
        api.MapPost("UpdateTableDevices", (JsonObject r) => Change(() =>
        {
            var device = Row("Devices", "DeviceId", (string)r["DeviceId"]);
            if (device == null) return Insert("Devices", r);
            foreach (var field in r.Where(f => f.Value != null)) device[field.Key] = field.Value.DeepClone();
            return device["Id"].DeepClone();
        }));
        api.MapPost("UpdateTableDevicesUserInfo", (JsonObject r) => Change(() =>
        {
            var device = Row("Devices", "DeviceId", (string)r["DeviceId"]);
            foreach (var field in new[] { "FirstName", "LastName", "EmailAddress" })
            {
                if (device != null) device[field] = (string)r[field];
            }
            return device != null;
        }));

        api.MapPost("SelectMessagesByCompanyXIDDeviceId", (JsonObject r) => Where("Messages", "CompanyXID", (string)r["CompanyXID"])
            .Where(m => !(bool)m["Deleted"] && ((string)m["DeviceId"] == null || (string)m["DeviceId"] == (string)r["DeviceId"])).Select(Copy));
        api.MapGet("UpdateMessageAsViewed/{xid}", (string xid) => Change(() => Mark(xid, "Viewed")));
        api.MapGet("DeleteMessage/{xid}", (string xid) => Change(() => Mark(xid, "Deleted")));
        api.MapGet("GetLocationsAndAmenitiesCompanyId/{id}", (string id) => Where("Locations", "CompanyXID", id).Select(Copy));
        api.MapGet("GetCompanyDataByXIDNew/{id}", (string id) => Copy(Row("Companies", "XID", id)));

        app.MapGet("/Images/{file}", (string file) =>
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Images", Path.GetFileName(file));
            return File.Exists(path) ? Results.File(path, "image/png") : Results.NotFound();
        });
        return app;
    }

    // AES (CBC, PKCS7), key = SHA-256 of the passphrase, IV = MD5 of it, Base64 text
    static string Crypt(string text, bool encrypt)
    {
        using var aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(Passphrase));
        aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(Passphrase));
        byte[] bytes = encrypt ? Encoding.UTF8.GetBytes(text) : Convert.FromBase64String(text);
        using var transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
        byte[] result = transform.TransformFinalBlock(bytes, 0, bytes.Length);
        return encrypt ? Convert.ToBase64String(result) : Encoding.UTF8.GetString(result);
    }
}
