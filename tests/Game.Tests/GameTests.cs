using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its scene through examples/Play and plays it with typed lines, as a player would.
public class GameTests {
	/// <summary>
	/// The line itself is the failure message, so a rejected command is named.
	/// </summary>
	static void play(params string[] lines) {
		foreach (string line in lines) Assert.True(Scenes.Command(line), line);
	}

	/// <summary>
	/// done is checked before each frame, up to seconds * 60 frames: the default 10 allows 600.
	/// </summary>
	static bool waitFor(Func<bool> done, float seconds = 10) {
		for (int i = 0; i < seconds * 60 && !done(); i++) Engine.Frame();
		return done();
	}

	static Player[] cats() => UnityEngine.Object.FindObjectsOfType<Player>();
	static string scene() => SceneManager.GetActiveScene().name;

	// A round up to the first cat that can be moved.
	static GameController round(int seed = 1) {
		Scenes.Start("Game", seed);
		// round waits 1.6 s before its tap; the how-to test shows that a tap at 1 s leaves the
		// window open.
		play("wait 1.6", "tap 540 960");
		Assert.True(waitFor(() => GameController.catOperationFlg));
		return Scenes.game;
	}

	/// <summary>
	/// x is in screen pixels, 540 being the middle of the 1080-wide screen.
	/// </summary>
	static void drop(int x = 540) => play("touch " + x + " 1000", "up");

	static void land() {
		drop();
		Assert.True(waitFor(() => GameController.catOperationFlg));
	}

	[Fact]
	public void loadingSceneGoesToTitleAfterItsWaitAndFadeOut() {
		// targetFrameRate is static, so it is set back to -1 to see the Load scene set it to 60.
		Application.targetFrameRate = -1;
		Scenes.Start("Load");
		play("wait 0.5");
		Assert.Equal(60, Application.targetFrameRate);
		play("wait 0.8");
		Assert.Equal("Load", scene());
		play("wait 0.3");
		Assert.Equal("title", scene());
	}

	[Fact]
	public void screenFitScalesToTheWidthAndStacksAtTheBottom() {
		Scenes.Start("Game");
		Engine.Frame();
		Assert.Equal(0.75f, SetScale.xScale, 4);	// 5.625 wide on screen, 7.5 wide background
		Assert.Equal(5.625f, CommonItem.screenSize.x, 4);
		Assert.Equal(10f, CommonItem.screenSize.y, 4);
		// The strip is 0.75 high at the bottom and the base, 0.75 high, sits 0.075 into it.
		Assert.Equal(-5 + 0.75f + 0.375f - 0.075f, GameObject.Find("base").transform.position.y, 4);
		// With no safe-area inset, 3 times xScale: 3 * 0.75 = 2.25.
		Assert.Equal(2.25f, CommonItem.catStartPosY, 4);
		SpriteRenderer strip2 = GameObject.Find("baseUnder2").GetComponent<SpriteRenderer>();
		Assert.Equal(-5f, strip2.transform.position.y - strip2.bounds.size.y / 2, 4);	// the green strip, scaled too, on the bottom edge

		// Scenes.Start resets Screen to 1080 by 1920, so the notched sizes are set after it and
		// before the Frame in which SetScale starts. The first size's start moves down by its
		// 102-pixel inset in world units, 102 * 10 / 2436; the second's does not move.
		foreach ((int w, int h, float down) in new[] { (1125, 2436, 102 * 10f / 2436), (1242, 2688, 0f) }) {
			Scenes.Start("Game");
			Screen.width = w;
			Screen.height = h;
			Screen.safeArea = new Rect(0, 102, w, h - 204);
			Engine.Frame();
			Assert.Equal(3 * SetScale.xScale + down, CommonItem.catStartPosY, 4);
		}
	}

	[Fact]
	public void roundStartsWithHowToThenATapBringsTheFirstCat() {
		Scenes.Start("Game", 1);
		play("wait 1");
		GameController game = Scenes.game;
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name == "bgm1");
		play("tap 540 960", "wait 0.6");
		Assert.Equal(1f, game.setumei.transform.localScale.x, 3);	// too early: still open
		play("tap 540 960", "wait 1.2");
		Assert.Equal(0f, game.setumei.transform.localScale.x, 3);
		Assert.Empty(cats());
		play("wait 0.2");
		Assert.Equal(CommonItem.catStartPosY, Assert.Single(cats()).transform.position.y, 4);
		// The cat becomes movable within a second of appearing, at full scale.
		Assert.True(waitFor(() => GameController.catOperationFlg, 1));
		Assert.Equal(SetScale.xScale, cats()[0].transform.localScale.x, 4);
	}

	[Fact]
	public void dragStopsAtTheScreenEdgeAndLiftingDropsTheCatOntoTheBase() {
		GameController game = round();
		Player cat = cats()[0];
		// 5000 pixels is far past the right edge; the cat stops with its right side on the edge.
		play("touch 540 1000", "move 5000 1000");
		Assert.Equal(CommonItem.screenSize.x / 2 - cat.GetComponent<SpriteRenderer>().bounds.size.x / 2, cat.transform.position.x, 4);
		play("move 540 1000", "up");
		Assert.False(GameController.catOperationFlg);
		// The next cat appears only once this one lands, giving two.
		Assert.True(waitFor(() => cats().Length == 2));
		// The base is 100 pixels high, 0.75 units when scaled, so its top is 0.375 above its
		// centre.
		float baseTop = GameObject.Find("base").transform.position.y + 0.375f;
		Assert.Equal(baseTop + cat.GetComponent<SpriteRenderer>().bounds.size.y / 2, cat.transform.position.y, 4);
		Assert.True(cat.GetComponent<Rigidbody2D>().isKinematic);
		Assert.Equal("1", game.score.text);	// the cat that came first scores nothing; its landing does
	}

	[Fact]
	public void turnButtonsTurnTheCatOnlyWhileItCanBeMoved() {
		Scenes.Start("Game", 1);
		play("wait 2");
		GameController game = Scenes.game;
		// Before the round the button press leaves the button sprite off.
		game.startRotaTap(0);
		Assert.Same(game.rotaBtnOffL, game.rotaBtnL.sprite);
		game = round();
		Transform cat = cats()[0].transform;
		game.startRotaTap(0);
		// No finger on the screen while the button turns the cat: nothing reads one, nothing fails.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		play("wait 1");
		Console.SetOut(console);
		Assert.Equal("", log.ToString());
		Assert.Same(game.rotaBtnOnL, game.rotaBtnL.sprite);
		// A one-second hold gives 90 degrees; after half a second released, turning right for one
		// second brings it back to 0.
		Assert.Equal(90f, cat.eulerAngles.z, 0);
		game.releaseRotaBtn(0);
		Assert.Same(game.rotaBtnOffL, game.rotaBtnL.sprite);
		play("wait 0.5", "turn right 1");
		Assert.Equal(0f, cat.eulerAngles.z, 0);
		Assert.Same(game.rotaBtnOffR, game.rotaBtnR.sprite);

		// Letting go of the button after the cat was dropped still stops the turn.
		game.startRotaTap(1);
		drop();
		game.releaseRotaBtn(1);
		Assert.Same(game.rotaBtnOffR, game.rotaBtnR.sprite);
		Assert.True(waitFor(() => GameController.catOperationFlg));
		play("wait 0.5");
		Assert.Equal(0f, cats().Last().transform.eulerAngles.z, 0);
	}

	[Fact]
	public void eachLandingScoresAndTheCameraRisesWithTheStack() {
		GameController game = round();
		Transform cam = game.mCamera.transform;
		int landed = 0;
		// At most six landings, each adding one point, until the camera first moves.
		while (cam.position.y == 0 && landed < 6) {
			land();
			Assert.Equal((++landed).ToString(), game.score.text);
		}
		// The camera rises by 1.3 * xScale, and the new cat appears at catStartPosY above it.
		Assert.Equal(1.3f * SetScale.xScale, cam.position.y, 4);
		Assert.Equal(cam.position.y + CommonItem.catStartPosY, cats().Last().transform.position.y, 4);
	}

	[Fact]
	public void atTheThirdPointTreatsDropAndTheNextCatWaitsForEachToReport() {
		GameController game = round();
		land();
		land();
		drop();
		Assert.True(waitFor(() => UnityEngine.Object.FindObjectsOfType<Sweets>().Length > 0));
		Sweets[] treats = UnityEngine.Object.FindObjectsOfType<Sweets>();
		Assert.InRange(treats.Length, 1, 3);
		Assert.Equal("3", game.score.text);
		Assert.True(waitFor(() => {
			// Checked on every frame: a fourth cat may appear only after every treat has its
			// swtStopFlg set.
			Assert.True(cats().Length == 3 || treats.All(t => t.swtStopFlg));
			return cats().Length == 4;
		}));
		Assert.All(treats, t => Assert.True(t.GetComponent<Rigidbody2D>().isKinematic));
	}

	[Fact]
	public void stopPausesPlayUntilReturnAndTitleLeavesTheRound() {
		Scenes.Start("Game", 1);
		// stop before the round, and again while the cat pops in, opens no window.
		play("wait 1.6", "stop");
		GameController game = Scenes.game;
		Assert.False(game.stopWin.activeSelf);	// before the round
		play("tap 540 960");
		Assert.True(waitFor(() => cats().Length == 1));
		play("stop");
		Assert.False(game.stopWin.activeSelf);	// while the cat pops in
		Assert.True(waitFor(() => GameController.catOperationFlg));
		drop();
		play("wait 0.3");
		Transform cat = cats()[0].transform;
		float y = cat.position.y;
		// Pauser stops the falling cat, so its y holds through a second of waiting.
		play("stop", "wait 1");
		Assert.Equal(y, cat.position.y);
		Assert.True(game.stopWin.activeSelf && game.returnBtn.activeSelf);
		play("return", "wait 0.4");
		Assert.Equal(0f, game.stopWin.transform.localScale.x, 3);
		Assert.True(cat.position.y < y);
		Assert.True(waitFor(() => GameController.catOperationFlg));
		play("stop", "wait 0.6", "title", "wait 0.6");
		Assert.Equal("title", scene());
	}

	[Fact]
	public void aCatThatMissesTheBaseEndsTheRound() {
		GameController game = round();
		land();
		// Set to 5 to see the round's end put it back to 0.
		CommonItem.rankSeniKbn = 5;
		// x 0 is the screen's left edge, past the base, so the cat falls onto baseUnder, the
		// ground.
		drop(0);
		Assert.True(waitFor(() => GameController.gameEndFlg, 3));
		play("wait 0.1");
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying);
		play("wait 2");
		Assert.Equal(0f, game.end.transform.position.y, 4);
		Assert.Equal(1, CommonItem.nowScore);
		Assert.Equal(0, CommonItem.rankSeniKbn);
		play("wait 3.6");
		Assert.Equal("instshow", scene());

		// With no ground beside the base, the cat falls below the screen.
		round();
		// An inactive object drops out of FindObjectsOfType and so out of the physics, leaving
		// nothing to land on.
		GameObject.Find("baseUnder").SetActive(false);
		drop(0);
		Assert.True(waitFor(() => GameController.gameEndFlg, 3));
		Assert.True(cats()[0].transform.position.y < -5);
	}

	// The server stand-in on a free port, serving a folder that the test writes.
	static HttpListener serve(string banner, string links) {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string dir = Directory.CreateTempSubdirectory().FullName;
		Scenes.server = "http://127.0.0.1:" + port + "/";
		// {0} becomes the server's address, so the banner and app links point back at it.
		File.WriteAllText(Path.Combine(dir, "getBannerURL.php"), string.Format(banner, Scenes.server));
		File.WriteAllText(Path.Combine(dir, "getTweetURL.php"), links);
		// banner.png must be in the test's working folder; the size checks below expect 640 by
		// 100.
		File.Copy("banner.png", Path.Combine(dir, "banner.png"));
		return AppServer.Start(port, dir);
	}

	static Image bannerIMG() => GameObject.Find("bannerIMG").GetComponent<Image>();

	[Fact]
	public void bannerIsShownInBannerImgAndTheAppUrlKept() {
		// Disposing the listener at the block's end stops the server.
		using (serve("{0}banner.png|{0}app", "NON|NON")) {
			Scenes.Start("Game");
			play("wait 0.1");
			Assert.Equal(1f, bannerIMG().color.a);
			Assert.Equal(6.4f, bannerIMG().sprite.bounds.size.x, 4);	// banner.png is 640x100
			Assert.Equal(1f, bannerIMG().sprite.bounds.size.y, 4);
			Assert.Equal(Scenes.server + "app", HttpRequestManager.appURL);
		}
	}

	[Fact]
	public void shareLinksAddEachPlatformThatHasOneOnItsOwnLineOnce() {
		string nl = Environment.NewLine;
		// The links file is iOS|Android, NON standing for a platform with none.
		using (serve("", "NON|https://a.example/android")) {
			CommonItem.tweetURL = string.Empty;
			Scenes.Start("Game");
			play("wait 0.1");
			Assert.Equal(nl + "Android：https://a.example/android", CommonItem.tweetURL);
		}
		using (serve("", "https://a.example/ios|https://a.example/android")) {
			CommonItem.tweetURL = string.Empty;
			Scenes.Start("Game");
			play("wait 0.1");
			string both = nl + "ios：https://a.example/ios" + nl + "Android：https://a.example/android";
			Assert.Equal(both, CommonItem.tweetURL);
			// tweetURL is already set, so a second round asks for nothing and adds no second copy.
			Scenes.Start("Game");
			play("wait 0.1");
			Assert.Equal(both, CommonItem.tweetURL);
		}
	}

	[Fact]
	public void noBannerOnA1080CanvasNorWithTheServerDown() {
		using (serve("{0}banner.png|{0}app", "NON|NON")) {
			Scenes.Start("Game");
			// The canvas is changed before the first frame, while HttpRequestManager has yet to
			// start.
			GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
			play("wait 0.1");
			Assert.Equal(0f, bannerIMG().color.a);
		}
		// The last server has been stopped, but Scenes.server still names it, so no request gets
		// an answer.
		CommonItem.tweetURL = string.Empty;
		Scenes.Start("Game");
		play("wait 0.1");
		Assert.Equal(0f, bannerIMG().color.a);
		Assert.Null(bannerIMG().sprite);
		Assert.Equal(string.Empty, CommonItem.tweetURL);
	}
}
