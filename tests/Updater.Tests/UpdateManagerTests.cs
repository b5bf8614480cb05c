/*
 * Tests UpdateManager against a real HTTP endpoint. UpdateServer serves files from a temporary
 * folder, and the tests write the version list and per-version manifests there with Put and Files.
 * The tests then call CheckForUpdate, InitUpdate, Download and InstallUpdate in the order an
 * update runs. Manifests live at version/version.xml and files at version/name, the form
 * InitUpdate gives DownloadPath. The install test also runs the external updater and polls the
 * target file until its content changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PeldaRa.Update;
using Updater;
using Xunit;

// The update server: a static HTTP server over a temporary folder on 127.0.0.1.
public sealed class UpdateServer : IDisposable
{
    readonly HttpListener _listener = new HttpListener();
    public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
    public readonly string Url;

    public UpdateServer()
    {
        // Binding port 0 lets the OS choose a free loopback port. That port is released just
        // before HttpListener claims it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _listener.Prefixes.Add(Url + "/");
        _listener.Start();
        _listener.BeginGetContext(Serve, null);
    }

    void Serve(IAsyncResult result)
    {
        try
        {
            var context = _listener.EndGetContext(result);
            // The next accept is queued before this request is handled, so requests keep being
            // served. Once Dispose closes the listener, EndGetContext throws and the empty catch
            // ends the loop.
            _listener.BeginGetContext(Serve, null);
            // The URL path maps straight onto Folder, so /1.1/app.txt reads Folder/1.1/app.txt.
            // Any missing file gets a 404.
            var path = Path.Combine(Folder, context.Request.Url.AbsolutePath.TrimStart('/'));
            if (File.Exists(path)) { var bytes = File.ReadAllBytes(path); context.Response.OutputStream.Write(bytes, 0, bytes.Length); }
            else context.Response.StatusCode = 404;
            context.Response.Close();
        }
        catch (Exception) { }
    }

    public void Put(string path, string content)
    {
        var full = Path.Combine(Folder, path);
        // Parent folders are created so nested paths such as 1.2/1.2.xml can be written.
        Directory.CreateDirectory(Path.GetDirectoryName(full));
        File.WriteAllText(full, content);
    }

    /// <summary>
    /// Builds a minimal manifest listing each name with an empty DestinationPath.
    /// </summary>
    public static string Files(params string[] names) =>
        "<UpdateInformation><ApplicationFiles>" + string.Concat(names.Select(n => "<ApplicationFile><FileName>" + n + "</FileName><DestinationPath /></ApplicationFile>")) + "</ApplicationFiles></UpdateInformation>";

    public void Dispose() => _listener.Close();
}

public class UpdateManagerTests
{
    static List<ApplicationVersion> Versions(params string[] numbers) => numbers.Select(n => new ApplicationVersion { Number = n }).ToList();

    [Fact]
    public void CheckForUpdateKeepsNewerVersionsNewestFirst()
    {
        using (var server = new UpdateServer())
        {
            server.Put("versions.xml", "<ApplicationVersions><Versions><Version><Number>1.0</Number></Version><Version><Number>1.1</Number></Version>"
                + "<Version><Number>1.3</Number></Version><Version><Number>1.2</Number></Version><Version><Number>1.10</Number></Version></Versions></ApplicationVersions>");
            var manager = new UpdateManager(server.Url);
            // 1.0, 1.1 and 1.2 are not newer than 1.2, so they are dropped.
            Assert.True(manager.CheckForUpdate("1.2"));
            // Numbers compare part by part: 1.10 is newer than 1.3 and than 1.2.
            Assert.Equal(new[] { "1.10", "1.3" }, manager.UpdateInformation.AvailableVersions.Select(v => v.Number));
        }
        // GetLastVersion uses the same part-wise order, where 10 beats 9 and 2 in the second part.
        Assert.Equal("1.10", new ApplicationVersions(Versions("1.2", "1.10", "1.9")).GetLastVersion());
    }

    [Fact]
    public void CheckForUpdateWithoutServerIsFalse()
    {
        // Nothing listens on loopback port 1, so the request fails and CheckForUpdate must return
        // false rather than throw.
        Assert.False(new UpdateManager("http://127.0.0.1:1").CheckForUpdate("1.0"));
    }

    [Fact]
    public void InitUpdateMergesFilesNewestVersionWins()
    {
        using (var server = new UpdateServer())
        {
            server.Put("1.2/1.2.xml", UpdateServer.Files("a.dll"));
            server.Put("1.1/1.1.xml", UpdateServer.Files("a.dll", "b.dll"));
            // Versions are passed newest first. a.dll appears in both manifests and is taken from
            // 1.2, while b.dll exists only in 1.1.
            var manager = new UpdateManager(server.Url, Versions("1.2", "1.1"));
            manager.InitUpdate();
            Assert.Equal(new[] { "1.2/a.dll", "1.1/b.dll" }, manager.UpdateInformation.ApplicationFiles.Select(f => f.DownloadPath));
        }
    }

    [Fact]
    public void DownloadRefusesAFileOutsideTheUpdateFolder()
    {
        using (var server = new UpdateServer())
        {
            server.Put("1.1/evil.dll", "served");
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "update");
            var manager = new UpdateManager(server.Url, Versions("1.1"));
            // The entry is added by hand so its FileName climbs out of the target folder with ../.
            manager.UpdateInformation.ApplicationFiles.Add(new ApplicationFile { FileName = "../evil.dll", DownloadPath = "1.1/evil.dll" });
            // Download must return false and must leave nothing beside the update folder.
            Assert.False(manager.Download(folder));
            Assert.False(File.Exists(Path.Combine(folder, "..", "evil.dll")));
        }
    }

    [Fact]
    public void DownloadThenInstallReplacesTheFileAndKeepsTheBackup()
    {
        using (var server = new UpdateServer())
        {
            server.Put("1.1/1.1.xml", UpdateServer.Files("app.txt"));
            server.Put("1.1/app.txt", "new");
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string update = Path.Combine(root, "update"), app = Directory.CreateDirectory(Path.Combine(root, "app")).FullName;
            File.WriteAllText(Path.Combine(app, "app.txt"), "old");
            var manager = new UpdateManager(server.Url, Versions("1.1"));
            manager.InitUpdate();
            Assert.True(manager.Download(update));

            // InstallUpdate starts SyviRioUpdater.exe by a relative name, found in the folder it runs from.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Called with the update folder and the app folder. The updater copies app.txt over
            // and keeps the old copy under update/Backup.
            manager.InstallUpdate(true, update, app);
            var backup = Path.Combine(update, "Backup", "app.txt");
            // The updater runs in its own process, so the file is polled up to 100 times at 200 ms
            // each, about 20 s.
            for (int i = 0; i < 100 && File.ReadAllText(Path.Combine(app, "app.txt")) != "new"; i++) Thread.Sleep(200);
            Assert.Equal("new", File.ReadAllText(Path.Combine(app, "app.txt")));
            Assert.Equal("old", File.ReadAllText(backup));
        }
    }
}
