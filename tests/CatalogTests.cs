/*
 * Runs the shop's download, order and screenshot paths in the Katalog scene through Host, which
 * gives each test a fresh data folder and steps the stubbed frames. The xUnit fixture starts one
 * local order server that every test in this class shares, while single tests that need other
 * replies start their own. Downloads and uploads run in the background, so the tests wait with
 * Host.Until, which steps frames in real time, and then step a few more frames so that a reloaded
 * scene gets through Awake and Start.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// The shop's server from stubs/Server on a free loopback port, saving orders in a folder of its own.
public class ServerFixture : IDisposable {
	public readonly WebApplication App;
	/// <summary>
	/// A new folder name per fixture, so these tests only see orders sent in this run; the order
	/// test relies on it not existing before the first accepted order.
	/// </summary>
	public readonly string Orders = Path.Combine(Path.GetTempPath(), "orders-" + Guid.NewGuid().ToString("N"));
	public string Url { get { return App.Urls.First(); } }

	public ServerFixture() {
		// Port 0 lets the system pick a free port, so Url can only be read back from App.Urls once
		// the server has started.
		App = OrderServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--orders", Orders });
		// Blocks until the server listens, so the first test cannot reach it too early.
		App.StartAsync().Wait();
	}
	public void Dispose() { App.StopAsync().Wait(); }
}

public class CatalogTests : IClassFixture<ServerFixture> {
	readonly ServerFixture server;
	public CatalogTests(ServerFixture server) { this.server = server; }

	/// <summary>
	/// A finished download is recognised by the scene being rebuilt: the object found under the
	/// name TextureLoader becomes a different instance. The two extra frames let the new scene's
	/// components run Awake and Start.
	/// </summary>
	void Download() {
		var loader = Host.Get<TextureLoader>("TextureLoader");
		loader.startDownload();
		// Until gives up after 3000 frames and returns the condition, so a download that never
		// ends fails here instead of hanging the run.
		Assert.True(Host.Until(() => Host.Get<TextureLoader>("TextureLoader") != loader));
		Host.Frames(2);
	}

	/// <summary>
	/// Expects the full catalog, 10 icons and the unpacked texture k101.jpg after one download, and
	/// the help panel playing once the scene reloads.
	/// </summary>
	[Fact]
	public void DownloadSavesCatalogUnpacksArchivesAndReloads() {
		Host.Load("Katalog", server: server.Url);
		Download();
		Assert.StartsWith("EVBENOR", File.ReadAllText(Host.Data + "/products.cfg"));
		Assert.Equal(10, Directory.GetFiles(Host.Data + "/icons").Length);
		Assert.True(File.Exists(Host.Data + "/textures/k101.jpg"));
		Assert.True(Host.Plays("HelpPanel"));

		// A second download fetches only the archive whose size differs.
		foreach (string f in Directory.GetFiles(Host.Data + "/icons").Concat(Directory.GetFiles(Host.Data + "/textures"))) File.Delete(f);
		// Adds one byte to the local textures archive, so only that archive's size differs; icons
		// is expected to stay empty and textures to gain 5 files.
		File.AppendAllText(Host.Data + "/textures1.7z", "x");
		Download();
		Assert.Empty(Directory.GetFiles(Host.Data + "/icons"));
		Assert.Equal(5, Directory.GetFiles(Host.Data + "/textures").Length);
	}

	[Fact]
	public void DownloadWithoutServerShowsConnectionError() {
		// With no server argument Host uses a loopback port that the test expects nothing to
		// answer on, so the connection fails.
		Host.Load("Katalog");
		Host.Get<TextureLoader>("TextureLoader").startDownload();
		Assert.True(Host.Until(() => Host.Text("ProgressLabel").StartsWith("Internet")));
		// A failed download is expected to leave the scene in place rather than reload it.
		Assert.Equal("Katalog", Application.loadedLevelName);

		int frames = 0;
		// Run checks quit before every call to the delegate. Trace: the first call calls
		// exitProgram and returns true, one frame runs, then quit is expected to be set, so the
		// delegate is never called again and frames stays at 1.
		Player.Run(() => { Host.Get<TextureLoader>("TextureLoader").exitProgram(); return ++frames < 100; });
		Assert.Equal(1, frames);
	}

	[Fact]
	public void ShortReplyKeepsTheSavedCatalogAndReloads() {
		// A catalog folder whose products.cfg holds only a short text, so this server's catalog
		// reply is shorter than the copy saved by Host.Load with catalog set.
		string dir = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(dir + "/products.cfg", "EVB");
		WebApplication shortServer = OrderServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--catalog", dir });
		shortServer.StartAsync().Wait();
		Host.Load("Katalog", catalog: true, server: shortServer.Urls.First());
		Download();
		// Stopped only after the download has finished, since the download still needs the server.
		shortServer.StopAsync().Wait();
		Assert.StartsWith("EVBENOR", File.ReadAllText(Host.Data + "/products.cfg"));
	}

	[Fact]
	public void ListsShowTheRowsOfTheirType() {
		Host.Load("Katalog", server: server.Url);
		Download();
		// Skip(1) drops the header line and blank lines are removed; each row is split on ';',
		// with the type in column 1.
		string[] rows = File.ReadAllLines(Host.Data + "/products.cfg").Skip(1).Where(l => l != "").ToArray();
		for (int type = 0; type <= 6; type++) {
			string[][] ofType = rows.Select(r => r.Split(';')).Where(r => r[1] == type.ToString()).ToArray();
			// Each list shows four cells, and cell i is expected to show row i % count of its
			// type; for example, with two rows of a type the cells show rows 0, 1, 0, 1.
			for (int i = 0; i < 4; i++) {
				string cell = "Cell" + type + "_" + i;
				string[] row = ofType[i % ofType.Length];
				var detail = Host.Get<WrapperDetail>(cell);
				Assert.Equal(row[0], Host.Text(cell));
				Assert.Equal(new[] { row[0], type.ToString(), row[2], row[3], row[4], row[5] },
					new[] { detail.objectName, detail.objectType, detail.objectImage, detail.objectGroup, detail.objectOther, detail.objectDetail });
				Assert.NotNull(Host.Get<UITexture>(cell).mainTexture);
				// Only cells of types 3, 4 and 6 are expected to be draggable.
				Assert.Equal(type == 3 || type == 4 || type == 6, Host.Get<UIDragDropItem>(cell).enabled);
			}
		}
	}

	[Fact]
	public void SendOrderPostsTextCsvAndPicture() {
		Host.Load("Katalog", catalog: true, server: server.Url);
		var capture = Host.Get<ScreenCapture>("ScreenCapture");
		// Nothing is placed and no inputs are filled, so after five frames no order folder may
		// exist.
		capture.sendOrder();
		Host.Frames(5);
		Assert.False(Directory.Exists(server.Orders));

		Host.Place("Cell0_0", "Cell0_1");
		// Each input gets a distinct value, such as xNameInput, for the order to carry.
		foreach (string input in new[] { "NameInput", "MailInput", "PhoneInput", "CityInput", "NoteInput" }) Host.Get<UIInput>(input).value = "x" + input;
		capture.sendOrder();
		Assert.True(Host.Until(() => Host.Text("StatusLabel") == "Siparis talebiniz gönderilmiştir"));
		string[] files = Directory.GetFiles(server.Orders);
		// Sorted by extension, so the order in which the files were written does not matter.
		Assert.Equal(new[] { ".csv", ".jpg", ".txt" }, files.Select(Path.GetExtension).OrderBy(e => e));
		string order = File.ReadAllText(files.Single(f => f.EndsWith(".txt")));
		Assert.Contains("00004 - Köşe Modül", order);
		Assert.Contains("00005 - Tekli Modül", order);
		// 1250.50 + 899.90 = 2150.40 for the two placed modules, formatted with the current
		// culture as float.ToString does.
		Assert.Contains("Toplam Fiyat           : " + 2150.4f.ToString() + " TL", order);
		string[] csv = File.ReadAllLines(files.Single(f => f.EndsWith(".csv")));
		Assert.StartsWith("bayi kodu;", csv[0]);
		// A header line plus two more lines, as many as there are placed modules.
		Assert.Equal(3, csv.Length);
	}

	[Fact]
	public void ScreenshotIsSavedAndReported() {
		Host.Load("Katalog");
		string saved = null;
		Action<string> done = path => saved = path;
		// The event is static and outlives the test, so the handler is removed again once the
		// capture has had its two frames.
		ScreenshotManager.ScreenshotFinishedSaving += done;
		Host.Get<ScreenCapture>("ScreenCapture").StartCapture();
		Host.Frames(2);
		ScreenshotManager.ScreenshotFinishedSaving -= done;
		Assert.StartsWith(Path.Combine(Host.Data, "Brasadex"), saved);
		Assert.True(File.Exists(saved));
	}
}
