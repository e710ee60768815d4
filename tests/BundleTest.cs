// Bundles (AssetBundleManager): loaded by name, waited for, progress, unloaded on a level change, downloaded from the asset server and kept.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class BundleTest : GameTest {
	/// <summary>
	/// Every access goes through the manager's shared instance, so state left by one step of a test
	/// is seen by the next.
	/// </summary>
	static AssetBundleManager Bundles {
		get { return AssetBundleManager.Instance; }
	}

	[Fact]
	public void APuzzlePictureIsLoadedByNameAndUnloadedWhenLeaving() {
		OpenPuzzle("01_Plage");
		Texture picture = Bundles.GetBundleNoDownload("01_plage").mainAsset as Texture;
		Assert.Contains("Background texture 01_plage", Screen);
		// The loaded bundle reports full progress.
		Assert.Equal(1f, Bundles.GetDownloadProgress("01_plage"));
		// For a list, the expected value is the average: 01_plage counts 1 and the unloaded
		// 02_chrono counts 0, so (1 + 0) / 2 = 0.5.
		Assert.Equal(0.5f, Bundles.GetDownloadProgress(new List<string> { "01_plage", "02_chrono" }));
		// Holding Home for 0.8 s leaves the puzzle for scene 3, which is the map in MapTest.
		Do("press HomeButton", "wait 0.8", "release", "wait 0.3");
		Assert.Equal(3, Application.loadedLevel);
		Assert.False(Bundles.bundleExists("01_plage"));
		// The texture is compared with == null, as Unity objects are once destroyed, because
		// unloading the bundle takes its assets with it.
		Assert.True(picture == null);
	}

	[Fact]
	public void AnExplicitDownloadIsKeptForOfflineUse() {
		byte[] png = File.ReadAllBytes(Application.streamingAssetsPath + "/Bundles/06_volcan.unity3d");
		// Binding port 0 makes the system pick a free loopback port. The probe is stopped at once
		// so the HTTP listener can take that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener http = new HttpListener();
		http.Prefixes.Add(url);
		http.Start();
		// The server thread answers a single request and ends. Only the Android path for 07_ile
		// gets the bytes of the local 06_volcan bundle, and any other path gets a 404.
		new Thread(() => {
			HttpListenerContext c = http.GetContext();
			if (c.Request.Url.AbsolutePath == "/AssetBundlesAndroid/07_ile.unity3d")
				c.Response.OutputStream.Write(png);
			else
				c.Response.StatusCode = 404;
			c.Response.Close();
		}).Start();
		PlayerPrefs.SetString("AssetURLBase", url);
		AssetBundleManager.Bundle bundle = Bundles.ExpliciteDownloadBundle("07_ile");
		// Polls for up to 10 s of wall time. Each pass sleeps briefly for the server thread and
		// advances game time by 0.02 s so the download can finish.
		for (System.Diagnostics.Stopwatch wait = System.Diagnostics.Stopwatch.StartNew(); !bundle.isDone && wait.Elapsed.TotalSeconds < 10; ) {
			Thread.Sleep(5);
			Do("wait 0.02");
		}
		http.Close();
		Assert.IsType<Texture2D>(bundle.AssetBundle.mainAsset);
		// An explicit download is expected to stay out of the manager's list of loaded bundles.
		Assert.False(Bundles.bundleExists("07_ile"));
		OffLineUtils.writeBundleFromWWW(bundle.www, "Bundles/07_ile.unity3d", Application.persistentDataPath + "/");
		Object picture = bundle.AssetBundle.mainAsset;
		Bundles.UnloadBundle(bundle);
		Assert.True(picture == null);
		// The mixed-case name is expected to be lowered. The server has already answered its one
		// request, so this load has to come from the copy written to persistentDataPath above.
		Bundles.DownloadBundle("07_Ile");
		Do("wait 0.1");
		Assert.Equal("07_ile", Bundles.GetBundle("07_ile").mainAsset.name);
	}

	[Fact]
	public void NamesAreLowerCaseAndAWaitEndsOnceAllAreLoaded() {
		int some = 0, all = 0;
		// "Nowhere" never loads, so this callback must never run. The second wait must run exactly
		// once, after both of its bundles are loaded.
		Bundles.WaitForBundles(new List<string> { "01_Plage", "Nowhere" }, () => some++);
		Bundles.WaitForBundles(new List<string> { "01_Plage", "02_CHRONO" }, () => all++);
		Assert.Equal(0, all);
		Do("wait 1");
		Assert.Equal(0, some);
		Assert.Equal(1, all);
		Assert.True(Bundles.bundleExists("02_chrono"));
		Bundles.DownloadBundle("01_PLAGE");
		// Loading 01_plage again must not add a second entry.
		Assert.Single(Bundles.AssetBundles, b => b.ID == "01_plage");
		Bundles.UnloadBundle("01_Plage");
		// One unload is not enough here: the entry survives the first UnloadBundle and only goes
		// with the second.
		Assert.True(Bundles.bundleExists("01_plage"));
		Bundles.UnloadBundle("01_plage");
		Assert.False(Bundles.bundleExists("01_plage"));
	}
}
