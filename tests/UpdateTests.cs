/*
 * Integration tests that start the game through GameRun, often after editing the files its local
 * server serves, then poll with Until and check logs, scene, screen text, installed files and
 * loaded tables. OfferUpdate makes a consistent newer version by rewriting both manifests so the
 * md5s they list match the served files. One test starts twice on the same data folder and port to
 * show that an installed update persists. The culture test swaps CultureInfo.CurrentCulture and
 * restores it in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

// The start: hot update, Lua scripts, and the game tables.
public class UpdateTests
{
    /// <summary>
    /// Lowercase hex of the MD5 of the UTF-8 bytes, the same form as the shipped table's hash that
    /// OfferUpdate searches for in project.manifest.
    /// </summary>
    static string Md5(string text) { return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant(); }

    // The server offers version 1.0.0.1: a changed text table and a new Lua script.
    static void OfferUpdate(GameRun run, string newVersion, string textRow, string extraAsset = "Script/update.lua")
    {
        // The tabs on both sides limit the replacement to the text cell of row 6001.
        string table = File.ReadAllText(Path.Combine(run.Assets, "Meta/TextContent.txt")).Replace("\t6001\tNotice\t", "\t6001\t" + textRow + "\t");
        string lua = "print('update script ran')";
        run.EditWww("package/Meta/TextContent.txt", _ => table);
        run.EditWww("package/" + extraAsset, _ => lua);
        run.EditWww("version.manifest", m => m.Replace("\"1.0.0.0\"", "\"" + newVersion + "\""));
        // project.manifest must match what is served: the version is bumped, the shipped table's
        // md5 is swapped for the edited table's, and the extra asset is put first in the list.
        // That makes two files to fetch, which gives the 0/2 and 2/2 counts below.
        run.EditWww("project.manifest", m => m.Replace("\"1.0.0.0\"", "\"" + newVersion + "\"")
            .Replace(Convert.ToHexString(MD5.HashData(File.ReadAllBytes(Path.Combine(run.Assets, "Meta/TextContent.txt")))).ToLowerInvariant(), Md5(table))
            .Replace("\"assets\": [", "\"assets\": [{\"file\":\"" + extraAsset + "\",\"md5\":\"" + Md5(lua) + "\"},"));
    }

    [Fact]
    public void UpToDateStartRunsLuaAndReachesLogin()
    {
        using (var run = new GameRun())
        {
            Assert.True(run.Until(() => run.Screen().Contains("Version: \"v1.0.0.0\"")));
            // With equal versions there is nothing to download, so the counts are 0/0 and the
            // shipped text stays.
            Assert.True(run.Logged("ALREADY_UP_TO_DATE, 0/0"));
            Assert.True(run.Logged("hotfix.lua"));
            Assert.Equal("Notice", TextContentMeta.GetText(6001));
        }
    }

    [Fact]
    public void NewerVersionDownloadsAppliesAndIsUpToDateNextStart()
    {
        string data;
        int port;
        using (var run = new GameRun(r => OfferUpdate(r, "1.0.0.1", "Updated notice")))
        {
            Assert.True(run.Until(() => run.Scene == "Login"));
            Assert.True(run.Logged("UPDATE_START, 0/2"));
            Assert.True(run.Logged("UPDATE_PROGRESS, 2/2"));
            Assert.True(run.Logged("UPDATE_FINISH, 2/2"));
            Assert.True(run.Logged("update script ran"));
            Assert.True(File.Exists(Path.Combine(run.Data, "updateAssets/Script/update.lua")));
            // After a finished update no downloadCache folder is left behind.
            Assert.False(Directory.Exists(Path.Combine(run.Data, "updateAssets/downloadCache")));
            Assert.Equal("Updated notice", TextContentMeta.GetText(6001));
            Assert.True(run.Until(() => run.Screen().Contains("v1.0.0.1")));
            // The data folder and server port are kept so the second run starts on the installed
            // update.
            data = run.Data;
            port = run.Server.Port;
        }
        // the next start, against the same server
        using (var again = new GameRun(r => OfferUpdate(r, "1.0.0.1", "Updated notice"), data, port))
        {
            Assert.True(again.Until(() => again.Scene == "Login"));
            // The local version now equals the remote one, so nothing is downloaded, yet the
            // installed script still runs and the edited table is still read.
            Assert.True(again.Logged("ALREADY_UP_TO_DATE, 0/0"));
            Assert.True(again.Logged("update script ran"));
            Assert.Equal("Updated notice", TextContentMeta.GetText(6001));
        }
    }

    [Fact]
    public void BigUpdateShowsPopupWhoseConfirmOpensTheStore()
    {
        using (var run = new GameRun(r => r.EditWww("version.manifest", m => m.Replace("\"1.0.0.0\"", "\"1.1.0.0\""))))
        {
            Assert.True(run.Until(() => run.Screen().Contains("EnterBtn")));
            Assert.True(run.Logged("BIG_UPDATE, 0/0"));
            Assert.Contains("The game needs to be updated", run.Screen());
            Assert.True(run.Tap("EnterBtn"));
            string store = JsonUtility.FromJson<StreamingAssetsManager.VersionManifest>(File.ReadAllText(Path.Combine(run.Www, "version.manifest"))).BigUpdateAndroidUrl;
            // The expected link is the served BigUpdateAndroidUrl with :8090/ swapped for the
            // running server's port, and it must be the only URL opened.
            Assert.Equal(new[] { store.Replace(":8090/", ":" + run.Server.Port + "/") }, Application.OpenedUrls);
            Assert.Equal("Update", run.Scene);
        }
    }

    [Fact]
    public void AssetPathOutsideTheFolderIsAnUpdateError()
    {
        // The listed path climbs out of the update folder. The run must stop with an error and
        // write no file there.
        using (var run = new GameRun(r => OfferUpdate(r, "1.0.0.1", "Evil", "../../escape.lua")))
        {
            Assert.True(run.Until(() => run.Logged("UPDATE_ERROR, 0/0")));
            Assert.False(File.Exists(Path.Combine(run.Data, "escape.lua")));
            Assert.Equal("Update", run.Scene);
        }
    }

    [Theory]
    [InlineData("version.manifest")] // the version check fails
    [InlineData("project.manifest")] // a newer version is offered, its list of files fails
    public void ARemoteManifestThatFailsToLoadIsAnUpdateError(string missing)
    {
        // OfferUpdate runs first, so a newer version is offered, and then one manifest is deleted.
        using (var run = new GameRun(r => { OfferUpdate(r, "1.0.0.1", "Updated notice"); File.Delete(Path.Combine(r.Www, missing)); }))
        {
            Assert.True(run.Until(() => run.Logged("UPDATE_ERROR, 0/0")));
            Assert.Equal("Update", run.Scene);
        }
    }

    [Theory]
    [InlineData(null)] // the server lacks the file
    [InlineData("print('not the listed script')")] // the file is not the one whose md5 the list gives
    public void AnUpdateFileThatFailsToDownloadOrDiffersFromItsMd5IsAnUpdateErrorAndNotInstalled(string served)
    {
        using (var run = new GameRun(r =>
        {
            OfferUpdate(r, "1.0.0.1", "Updated notice");
            // With null the file is missing; otherwise its content has a different md5 from the
            // one the list gives.
            if (served == null) File.Delete(Path.Combine(r.Www, "package/Script/update.lua"));
            else r.EditWww("package/Script/update.lua", _ => served);
        }))
        {
            Assert.True(run.Until(() => run.Logged("UPDATE_ERROR, 0/0")));
            // A failed file is not installed, and the update never finishes.
            Assert.False(File.Exists(Path.Combine(run.Data, "updateAssets/Script/update.lua")));
            Assert.False(run.Logged("UPDATE_FINISH"));
            Assert.Equal("Update", run.Scene);
        }
    }

    [Fact]
    public void TablesLoadFromStreamingAssetsAndABadLineNullsItsTable()
    {
        using (var run = new GameRun(r =>
        {
            // A table under updateAssets is read in place of the shipped one. This one holds a
            // line that does not parse.
            Directory.CreateDirectory(Path.Combine(r.Data, "updateAssets/Meta"));
            File.WriteAllText(Path.Combine(r.Data, "updateAssets/Meta/FaqType.txt"), "not\ta\tnumber\n");
        }))
        {
            Assert.True(run.Until(() => run.Scene == "Login"));
            Assert.NotEmpty(MissionMeta.GetAll());
            Assert.NotEmpty(FurnitureMeta.GetAll());
            Assert.Equal(31, NoticeSignMeta.GetAll().Count());
            Assert.Equal(10, UtilsConfigMeta.Get(1).LevelLimit);
            // The bad line leaves that table's lookup null, while other tables still load and the
            // log names the file.
            Assert.Null(FaqTypeMeta.Get(1));
            Assert.True(run.Logged("Meta/FaqType.txt"));
        }
    }

    [Fact]
    public void TablesReadTheirDottedDecimalsOnADeviceWhoseLocaleWritesDecimalCommas()
    {
        CultureInfo device = CultureInfo.CurrentCulture;
        // The decimal separator is a comma and the group separator a dot, so a culture-dependent
        // parse would misread 0.2.
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try
        {
            using (var run = new GameRun())
            {
                Assert.True(run.Until(() => run.Scene == "Login"));
                // These equalities hold only if the tables parse decimals independently of the
                // current culture.
                Assert.Equal(0.2f, UtilsConfigMeta.Get(1).Star5Ratio);
                Assert.Equal(0.99f, ShopRechargeMeta.Get(2).Price);
            }
        }
        finally { CultureInfo.CurrentCulture = device; }
    }
}
