/*
 * Calls the web client and the DeviceSpecs repository directly in the test process. A static
 * constructor starts one web API server for the whole class and points the code under test at it
 * and at a temporary HOME. These are process-wide environment variables, so both tests share the
 * same server data and database.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Xunit;
using zalraLin.Models;
using zalraLin.SqLiteRepositories;
using zalraLin.WebClients;

namespace zalraLin.Tests
{
    // The web client and the DeviceSpecs repository in this process, against the web API stand-in and a real SQLite file
    public class WebClientTests
    {
        static readonly string _data = Directory.CreateTempSubdirectory("zalraLin").FullName;

        static WebClientTests()
        {
            // Port 0 lets the system pick a free port, and the URL actually bound is read back
            // from Urls after Start.
            var webApi = WebApiStandIn.Create(new[] { "--urls", "http://127.0.0.1:0", "--data", Path.Combine(_data, "webapi.json") });
            webApi.Start();
            Environment.SetEnvironmentVariable("WEBAPI_URL", webApi.Urls.First() + "/");
            // HOME is set so the Personal folder below, and paths derived from it, resolve inside
            // the temporary folder.
            Environment.SetEnvironmentVariable("HOME", _data);
            // With DoNotVerify the path is returned even if the folder does not exist, so it is
            // created here.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
        }

        static JsonNode WebApiData => JsonNode.Parse(File.ReadAllText(Path.Combine(_data, "webapi.json")));

        [Fact]
        public async Task UsageCallsStoreTheirRows()
        {
            await SharedClient.UpdatePromotionUsage(new PromotionUsage { PromotionXID = "P1", DeviceId = "D1" });
            int first = await SharedClient.InsertTblCouponUsage(new CouponUsage { PromotionXID = "P2", DeviceId = "D1" });
            int second = await SharedClient.InsertTblCouponUsage(new CouponUsage { PromotionXID = "P3", DeviceId = "D1" });

            Assert.Equal("P1", (string)WebApiData["PromotionUsages"][0]["PromotionXID"]);
            // Coupon inserts return ids 1 and 2 in call order, since nothing else in this class
            // inserts coupons.
            Assert.Equal(new[] { 1, 2 }, new[] { first, second });
            // The returned id is one past the row's index in the CouponUsages array.
            Assert.Equal("P3", (string)WebApiData["CouponUsages"][second - 1]["PromotionXID"]);
        }

        [Fact]
        public void DeviceSpecUpsertInsertsThenUpdatesAndAMissingKeyIsNull()
        {
            DeviceSpecsRepository.UpSertDeviceSpec("FirstName", "Ann");
            DeviceSpecsRepository.UpSertDeviceSpec("FirstName", "Anna");

            Assert.Equal("Anna", DeviceSpecsRepository.ReadDeviceSpecByKeyName("FirstName").KeyValue);
            // The second upsert updates the existing row, so exactly one FirstName row exists.
            Assert.Single(DeviceSpecsRepository.QueryDeviceSpecs("SELECT * FROM DeviceSpecs WHERE KeyName = 'FirstName'"));
            Assert.Null(DeviceSpecsRepository.ReadDeviceSpecByKeyName("NoSuchKey"));
        }
    }
}
