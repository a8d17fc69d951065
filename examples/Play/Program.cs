// The start: does the part of Unity and the scene files, no more. It builds the scenes' objects with
// blank placeholder art, runs the frames and turns typed lines into touches and button presses.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes {
	/// <summary>
	/// Main prints this after any line that Command rejects.
	/// </summary>
	public const string help = "commands: tap X Y | touch X Y | move X Y | up | turn left|right SECONDS | stop | return | title | wait SECONDS";

	// The game's server: the stand-in in stubs/AppServer.
	public static string server = "http://127.0.0.1:8642/";
	/// <summary>
	/// Set by build only for the Game scene and null in every other, so the commands and Status
	/// check it first.
	/// </summary>
	public static GameController game;

	/// <summary>
	/// Reset comes first so nothing of an earlier scene is left, and the seed makes
	/// UnityEngine.Random repeat between runs. LoadScene only marks the scene as pending: the Frame
	/// after it calls build at that frame's end, and the new scripts get Start on the next frame.
	/// </summary>
	public static void Start(string scene, int seed = 0) {
		Engine.Reset();
		Screen.width = 1080;
		Screen.height = 1920;
		Screen.safeArea = new Rect(0, 0, 1080, 1920);
		UnityEngine.Random.InitState(seed);
		Engine.buildScene = build;
		SceneManager.LoadScene(scene);
		Engine.Frame();
	}

	static Sprite sprite(float w, float h) => Sprite.Create(new Texture2D((int)w, (int)h), new Rect(0, 0, w, h), Vector2.zero);

	static GameObject make(string name, float w = 0, float h = 0, bool prefab = false) {
		GameObject o = prefab ? Engine.Prefab(name) : new GameObject(name);
		if (w > 0) o.AddComponent<SpriteRenderer>().sprite = sprite(w, h);
		return o;
	}

	static GameObject body(GameObject o, bool kinematic) {
		o.AddComponent<Rigidbody2D>().isKinematic = kinematic;
		return o;
	}

	static GameObject hidden(string name) {
		GameObject o = make(name);
		o.SetActive(false);
		return o;
	}

	/// <summary>
	/// Names run name0, name1 and so on; the tests look for bgm1 as the round's music.
	/// </summary>
	static AudioClip[] clips(string name, int count) => Enumerable.Range(0, count).Select(i => new AudioClip { name = name + i }).ToArray();

	static void build(string scene) {
		game = null;
		// && binds before ||: Load always makes a SoundManager, while Game makes one only when no
		// active one is left, such as one kept from Load.
		if (scene == "Load" || scene == "Game" && UnityEngine.Object.FindObjectsOfType<SoundManager>().Length == 0) {
			SoundManager sound = make("SoundManager").AddComponent<SoundManager>();
			sound.bgmClips = clips("bgm", 2);
			sound.seClips = clips("se", 8);
		}
		if (scene == "Load") make("LoadScript").AddComponent<LoadScript>();
		if (scene != "Game") {
			if (scene != "Load") Console.WriteLine(scene + " scene reached: it has no scripts in this project, so it is empty");
			return;
		}

		// An orthographic size of 5 makes the view 10 units high, the screenSize.y the tests
		// expect.
		GameObject cam = make("Main Camera");
		cam.AddComponent<Camera>().orthographicSize = 5;
		cam.transform.position = new Vector3(0, 0, -10);

		// The background first, so that SetScale has set the sizes when the others start.
		SetScale fit = make("back", 750, 1334).AddComponent<SetScale>();
		fit.back2Obj = make("back2", 750, 1334);
		fit.baseUnderObj = body(make("baseUnder", 750, 100), true);
		fit.baseUnderObj.tag = "ground";	// beside and under the base: a cat that misses it ends here
		fit.baseUnder2Obj = make("baseUnder2", 750, 60);
		fit.baseObj = body(make("base", 400, 100), true);

		make("Canvas").AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
		game = make("GameController").AddComponent<GameController>();
		game.mCamera = cam;
		// The windows and buttons start inactive; the return and title commands act only once
		// theirs is active.
		game.setumei = hidden("setumei");
		game.stopWin = hidden("stopWin");
		game.titleBtn = hidden("titleBtn");
		game.returnBtn = hidden("returnBtn");
		game.end = make("end");
		game.end.transform.position = new Vector3(0, 2000, 0);	// above the screen until it drops in
		game.score = make("score").AddComponent<Text>();
		game.score.text = "0";
		game.rotaBtnOffL = sprite(120, 120);
		game.rotaBtnOnL = sprite(120, 120);
		game.rotaBtnOffR = sprite(120, 120);
		game.rotaBtnOnR = sprite(120, 120);
		game.rotaBtnL = make("rotaBtnL").AddComponent<Image>();
		game.rotaBtnL.sprite = game.rotaBtnOffL;
		game.rotaBtnR = make("rotaBtnR").AddComponent<Image>();
		game.rotaBtnR.sprite = game.rotaBtnOffR;
		// Six prefab cats, 100 to 150 pixels wide in steps of 10; as prefabs, their Player gets
		// Awake only when Instantiate copies them.
		game.catPrefab = Enumerable.Range(0, 6).Select(i => {
			GameObject cat = body(make("cat" + i, 100 + 10 * i, 150, true), true);
			cat.AddComponent<Player>();
			cat.transform.localScale = new Vector3(0, 0, 1);	// pops in from nothing
			return cat;
		}).ToArray();
		game.jyamaPrefab = Enumerable.Range(0, 5).Select(i => {
			GameObject treat = body(make("treat" + i, 60, 60, true), false);
			treat.AddComponent<Sweets>();
			return treat;
		}).ToArray();
		game.nekoDispPart = make("nekoDispPart", prefab: true);

		Image banner = make("bannerIMG").AddComponent<Image>();
		banner.color = new Color(1, 1, 1, 0);
		// server is read here, so a test that changes it must do so before Start.
		HttpRequestManager http = make("HttpRequestManager").AddComponent<HttpRequestManager>();
		http.imageObj = banner.gameObject;
		http.serverURL = server;
	}

	/// <summary>Carries out one typed line; false, with nothing done, for a line it does not understand.</summary>
	public static bool Command(string line) {
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// words is how many words a command needs, its name included: tap 100 200 has 3, and an
		// unknown name gives 0.
		int words = w.Length == 0 ? 0 : w[0] switch {
			"tap" or "touch" or "move" or "turn" => 3,
			"wait" => 2,
			"up" or "stop" or "return" or "title" => 1,
			_ => 0
		};
		// n is indexed like w, so n[1] and n[2] hold the first and second numbers; n[0] is not
		// used.
		float[] n = new float[3];
		if (words == 0 || w.Length != words) return false;
		for (int i = 1; i < words; i++) {
			// For turn the first argument must be left or right and only the second, the seconds,
			// is parsed. The invariant culture reads 1.5 the same on any machine.
			bool side = i == 1 && w[0] == "turn";
			if (side ? w[1] != "left" && w[1] != "right" : !float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i])) return false;
		}
		switch (w[0]) {
		// The Frame between Touch and Lift lets the scripts see the touch begin; the Frame at the
		// end shows it ending.
		case "tap":
			Engine.Touch(n[1], n[2]);
			Engine.Frame();
			Engine.Lift();
			break;
		case "touch":
			Engine.Touch(n[1], n[2]);
			break;
		case "move":
			Engine.Move(n[1], n[2]);
			break;
		case "up":
			Engine.Lift();
			break;
		case "turn":
			// The finger holds the button, over the UI, and lets it go.
			int lr = w[1] == "left" ? 0 : 1;
			// overUI makes EventSystem report the finger as over the UI while the button is held.
			// Run holds it for that time: turn right 2 is 120 frames.
			Engine.Touch(0, 0, true);
			if (game != null) game.startRotaTap(lr);
			Engine.Run(n[2]);
			if (game != null) game.releaseRotaBtn(lr);
			Engine.Lift();
			break;
		// A button can be pressed only while it shows.
		case "stop":
			// No shown-button check here: the tests show stopTap doing nothing before the round
			// and while a cat pops in.
			if (game != null) game.stopTap();
			break;
		case "return":
			if (game != null && game.returnBtn.activeSelf) game.tapReturn();
			break;
		case "title":
			if (game != null && game.titleBtn.activeSelf) game.tapGoTitle();
			break;
		case "wait":
			// Run takes seconds * 60 frames, rounded, so wait 0.5 is 30, and returns before the
			// extra Frame below.
			Engine.Run(n[1]);
			return true;
		}
		// Each other command ends with one frame, so its effect shows in the Status that follows.
		Engine.Frame();
		return true;
	}

	public static string Status() {
		string s = "scene " + SceneManager.GetActiveScene().name;
		if (game == null) return s;
		Player[] cats = UnityEngine.Object.FindObjectsOfType<Player>();
		s += " | score " + game.score.text + " | cats " + cats.Length + " | treats " + UnityEngine.Object.FindObjectsOfType<Sweets>().Length;
		if (cats.Length > 0) {
			Transform cat = cats.Last().transform;
			s += string.Format(CultureInfo.InvariantCulture, " | cat x {0:0.00} angle {1:0}", cat.position.x, cat.eulerAngles.z);
		}
		s += string.Format(CultureInfo.InvariantCulture, " | camera y {0:0.00}", game.mCamera.transform.position.y);
		// A window counts as open while active with a scale above 0.01, so one active but scaled
		// to nothing is left out; end counts once it is below y 1, having started at 2000.
		string[] open = new[] { game.setumei, game.stopWin }.Where(o => o.activeSelf && o.transform.localScale.x > 0.01f).Select(o => o.name)
			.Concat(game.end.transform.position.y < 1 ? new[] { "end" } : new string[0]).ToArray();
		s += " | windows " + (open.Length > 0 ? string.Join(",", open) : "none");
		AudioSource music = UnityEngine.Object.FindObjectsOfType<AudioSource>().FirstOrDefault(a => a.isPlaying);
		s += " | music " + (music != null ? music.clip.name : "none");
		s += " | banner " + (GameObject.Find("bannerIMG").GetComponent<Image>().color.a > 0 ? "shown" : "none");
		// Newlines in the links become spaces so the status stays on one line.
		return s + " | links " + (CommonItem.tweetURL == string.Empty ? "none" : CommonItem.tweetURL.Trim().Replace(Environment.NewLine, " "));
	}
}

public static class Program {
	// dotnet run --project examples/Play -- [Load|Game] [seed]
	public static void Main(string[] args) {
		// With no arguments this is the Game scene with seed 0; a seed that is not a whole number
		// makes int.Parse throw.
		Scenes.Start(args.Length > 0 ? args[0] : "Game", args.Length > 1 ? int.Parse(args[1]) : 0);
		Console.WriteLine(Scenes.Status());
		string line;
		while ((line = Console.ReadLine()) != null) {
			Console.WriteLine(Scenes.Command(line) ? Scenes.Status() : Scenes.help);
		}
	}
}
