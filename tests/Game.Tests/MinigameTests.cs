/*
 * Builds each minigame in a scene registered as "mini" after booting to the start scene, then
 * plays it through FingerGestures taps and drags and checks the outcome in UDEA.GameKeys. Boot
 * takes a builder that receives the mini scene's plane; builders fill the test's fields (safe,
 * tiles, pegs and so on) that the assertions read afterwards. Go makes sprite objects, and Fill
 * wires their unset engine references to fresh children. Games built under Clup start behind a
 * closed "clup" object, so Open must run before any of their taps.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The minigames, built as their scene holds them, after a boot to the start scene.
public class MinigameTests : GameTest {
	static int K(string k) { return UDEA.GameKeys.Valuei(k, "value"); }
	/// <summary>
	/// Values are stored through ToString, so the same helper writes integer states and the id
	/// lists kept in the "dest" and "itr" fields.
	/// </summary>
	static void Set(string k, object v, string f = "value") { UDEA.GameKeys.Set(k, v.ToString(), f); }

	/// <summary>
	/// The builder is handed the plane returned by Scenes.Plane("mini"). The test then waits, up to
	/// 5 in RunUntil's units, until that level is loaded and sC.started holds, and runs 0.2 more.
	/// </summary>
	static void Boot(Action<Transform> build) {
		Boot();
		EngineHost.RegisterScene("mini", 20, () => {
			build(Scenes.Plane("mini"));
		});
		Application.LoadLevel("mini");
		Assert.True(RunUntil(() => Application.loadedLevelName == "mini" && sC.started, 5));
		EngineHost.Run(0.2f);
	}

	/// <summary>
	/// Each object gets a 1x1 sprite named after it. Pass col false to leave out the BoxCollider2D,
	/// as for the memory tiles (which get a polygon collider instead), the hole triggers and the
	/// path nodes.
	/// </summary>
	static GameObject Go(string name, Transform parent, float x = 0, float y = 0, bool col = true) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, 0);
		g.AddComponent<SpriteRenderer>().sprite = Sprite.Create(name, 1f, 1f);
		if (col) g.AddComponent<BoxCollider2D>();
		return g;
	}
	static T Go<T>(string name, Transform parent, float x = 0, float y = 0, bool col = true) where T : Component { return Go(name, parent, x, y, col).AddComponent<T>(); }

	/// <summary>
	/// Fills only fields that are still null, so references set by hand before the call are kept.
	/// </summary>
	static T Fill<T>(T c) where T : Component {
		foreach (FieldInfo f in typeof(T).GetFields()) {
			Type t = f.FieldType;
			// && binds tighter than ||, so a field qualifies when it is a GameObject, or a
			// concrete Component that is not a MonoBehaviour. Script references such as master or
			// slave are therefore never filled and must be set by hand.
			if (f.GetValue(c) != null || f.IsDefined(typeof(HideInInspector)) || !(t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsSubclassOf(typeof(MonoBehaviour)))) continue;
			GameObject g = new GameObject(f.Name);
			g.transform.parent = c.transform;
			g.transform.localPosition = Vector3.zero;
			// A Transform field takes the child's own transform, because a GameObject cannot carry
			// a second Transform.
			object o = t == typeof(GameObject) ? g : t == typeof(Transform) ? g.transform : g.AddComponent(t);
			// 4410 samples at 44100 Hz gives each sound a 0.1 s mono clip.
			if (o is AudioSource a) a.clip = AudioClip.Create(f.Name, 4410, 1, 44100, false, false);
			if (o is ParticleSystem) g.AddComponent<ParticleSystemRenderer>();
			f.SetValue(c, o);
		}
		return c;
	}

	/// <summary>
	/// dx shifts the point along world x, which lets a test tap beside an object or on one side of
	/// it.
	/// </summary>
	static Vector2 Scr(Component c, float dx = 0) { return Camera.main.WorldToScreenPoint(c.transform.position + new Vector3(dx, 0, 0)); }
	/// <summary>
	/// The active GUI control is cleared first, so the tap is not sent while a dfGUI control still
	/// holds focus.
	/// </summary>
	static void Tap(Component c, float wait = 0.6f, float dx = 0) { dfGUIManager.ActiveControl = null; FingerGestures.Tap(Scr(c, dx)); EngineHost.Run(wait); }
	/// <summary>
	/// The finger reaches the target at move 6, since i/6 is capped at 1, and then holds there for
	/// six more frames before release. For example, move 3 is halfway.
	/// </summary>
	static void Drag(Vector2 from, Vector2 to) {
		dfGUIManager.ActiveControl = null;
		FingerGestures.DragStart(from);
		for (int i = 1; i <= 12; i++) { EngineHost.Frame(); FingerGestures.DragMove(from + (to - from) * Mathf.Min(1, i / 6f)); }
		EngineHost.Frame();
		FingerGestures.DragEnd(to);
	}

	/// <summary>
	/// The minigame is built under the returned "clup" transform. Tapping "apri", whose key points
	/// at "clup" through its dest field, is expected to raise clup from 0 to 1.
	/// </summary>
	static Transform Clup(Transform p) {
		Set("apri", 1); Set("apri", "clup", "dest"); Set("clup", 0);
		ente a = Go<ente>("apri", p, -5, -4);
		a.tipo = dt.tp.the_neutral; a.id = "apri";
		ente c = Fill(Go<ente>("clup", p, 0, 0, false));
		c.tipo = dt.tp.menuTrn; c.id = "clup";
		return c.transform;
	}
	static void Open() { Tap(GameObject.Find("apri").transform, 0); Assert.True(RunUntil(() => K("clup") == 1, 3)); EngineHost.Run(0.2f); }

	minigameCassaforteMaster safe;
	minigameCassafortePuls dial;
	/// <summary>
	/// The dial sits in a "grp" object under the safe. With cassa_setup already 1, the safe starts
	/// set up.
	/// </summary>
	void Safe(params int[] sol) {
		Boot(p => {
			Set("cassa_setup", 1);
			safe = Fill(new GameObject("safe").AddComponent<minigameCassaforteMaster>());
			safe.transform.parent = p;
			safe.token = "cassa_ok"; safe.setupToken = "cassa_setup";
			dial = Go<minigameCassafortePuls>("dial", new GameObject("grp").transform);
			dial.transform.parent.parent = safe.transform;
			dial.soluzione = sol;
			for (int i = 0; i < 3; i++) dial.statoStep[i] = new GameObject("step" + i);
			Fill(dial);
			// Fill made escurz and confine children of the dial. Moving them into grp puts the
			// lever's limit 3 units and the confine 2 units to the right of the dial, in grp's
			// space.
			dial.escurz.parent = dial.confine.parent = dial.transform.parent;
			dial.escurz.localPosition = new Vector3(3, 0, 0);
			dial.confine.localPosition = new Vector3(2, 0, 0);
			Go<minigameCassaforteReset>("reset", safe.transform, -4, -3);
			Go<minigameCassaforteSkip>("skip", safe.transform, 4, -3);
		});
	}
	/// <summary>
	/// n taps on the dial, then a lever drag all the way out to escurz.
	/// </summary>
	void Enter(int n) {
		for (int i = 0; i < n; i++) Tap(dial);
		Drag(Scr(dial), Scr(dial.escurz));
		EngineHost.Run(1f);
	}
	/// <summary>
	/// Counts how many of the three step indicators are shown.
	/// </summary>
	int Lit() { return dial.statoStep.Count(s => s.activeSelf); }

	// Three right numbers entered with the lever open the dial and set the token.
	[Fact]
	public void SafeOpensOnItsCombination() {
		// After two of the three entries, two steps are lit; the third entry sets cassa_ok and
		// shows the open state.
		Safe(1, 12, 1);
		Enter(1); Enter(1);
		Assert.Equal(2, Lit());
		Enter(1);
		Assert.Equal(1, K("cassa_ok"));
		Assert.True(dial.statoOpen.activeSelf);
	}

	// A lever let go short of the limit, or dragged from nothing after it, enters nothing, a wrong combination clears, reset turns back, skip opens.
	[Fact]
	public void SafeWrongCombinationClearsResetAndSkip() {
		Safe(1, 12, 2);
		Tap(dial);
		// The lever stops at 60% of the way to the confine, short of it.
		Drag(Scr(dial), Scr(dial) + (Scr(dial.confine) - Scr(dial)) * 0.6f);
		EngineHost.Run(1f);
		// This drag starts at the screen origin, away from the dial.
		NoPlane(() => Drag(Vector2.zero, Scr(dial.escurz)));
		EngineHost.Run(1f);
		Assert.Equal(0, Lit());
		// With solution 1, 12, 2, these three entries are wrong, so all steps clear and the locked
		// state shows.
		Enter(0); Enter(1); Enter(1);
		Assert.Equal(0, Lit());
		Assert.True(dial.statoLock.activeSelf);
		Assert.Equal(0, K("cassa_ok"));
		Enter(2);
		Assert.Equal(1, Lit());
		Tap(GameObject.Find("reset").transform);
		Assert.Equal(0, Lit());
		// Reset must also turn the number wheel back to 0 degrees.
		Assert.Equal(0f, dial.numeri.eulerAngles.z, 2);
		Tap(GameObject.Find("skip").transform);
		Assert.Equal(1, K("cassa_ok"));
		Assert.True(dial.statoOpen.activeSelf);
	}

	minigameMemoryPuls[] tiles;
	/// <summary>
	/// Ids from i/2 are 0, 0, 1, 1, so tiles 0 and 1 form one pair and tiles 2 and 3 the other,
	/// laid out at x -3, -1, 1, 3.
	/// </summary>
	void Memory() {
		Boot(p => {
			minigameMemoryMaster m = Fill(new GameObject("memory").AddComponent<minigameMemoryMaster>());
			m.transform.parent = Clup(p);
			m.token = "memo_ok";
			tiles = new minigameMemoryPuls[4];
			for (int i = 0; i < 4; i++) {
				tiles[i] = Go<minigameMemoryPuls>("tile" + i, m.transform, i * 2 - 3, 0, false);
				tiles[i].id = i / 2;
				tiles[i].gameObject.AddComponent<PolygonCollider2D>();
				Go("face" + i, tiles[i].transform, 0, 0, false);
			}
			Go<minigameMemoryReset>("reset", m.transform, -3, -3);
			Go<minigameMemorySkip>("skip", m.transform, 3, -3);
		});
		Open();
	}
	/// <summary>
	/// Alpha 1 counts as covered and alpha 0 as uncovered.
	/// </summary>
	static float Cover(Component t) { return t.GetComponent<SpriteRenderer>().color.a; }

	// Taken pairs vanish, all taken sets the token.
	[Fact]
	public void MemoryPairsTakenSetTheToken() {
		Memory();
		Tap(tiles[0]); Tap(tiles[1]);
		Assert.False(tiles[0].GetComponent<Collider2D>().enabled);
		Assert.Equal(0, K("memo_ok"));
		// A pair is taken in either order: tile 3 is opened before tile 2.
		Tap(tiles[3]); Tap(tiles[2]);
		Assert.Equal(1, K("memo_ok"));
	}

	// A mismatched pair hides again, reset covers the taken tiles, skip takes them all.
	[Fact]
	public void MemoryMismatchHidesResetAndSkip() {
		Memory();
		// Tiles 0 and 2 have different ids, so both are covered again.
		Tap(tiles[0]); Tap(tiles[2]);
		Assert.Equal(1f, Cover(tiles[0]));
		Assert.Equal(1f, Cover(tiles[2]));
		Tap(tiles[0]); Tap(tiles[1]);
		Assert.Equal(0f, Cover(tiles[1]));
		Tap(GameObject.Find("reset").transform);
		Assert.Equal(1f, Cover(tiles[1]));
		Assert.True(tiles[1].GetComponent<Collider2D>().enabled);
		Tap(GameObject.Find("skip").transform, 1);
		Assert.Equal(1, K("memo_ok"));
		Assert.All(tiles, t => Assert.Equal(0f, Cover(t)));
	}

	ente[] pegs;
	Vector3[] home;
	/// <summary>
	/// Pegs 0 to 2 sit on the top row (y 2) as pioli. Pegs 3 to 5 sit at y -1, each with a hole
	/// trigger h3 to h5 at the same spot in buchi. Every peg's itr field lists all six ids, so any
	/// peg can swap with any other.
	/// </summary>
	void Pyramid() {
		Boot(p => {
			minigamePiramide m = new GameObject("pyramid").AddComponent<minigamePiramide>();
			m.transform.parent = Clup(p);
			m.token = "pira_ok"; m.valore = "1";
			pegs = new ente[6];
			for (int i = 0; i < 6; i++) {
				string id = "p" + i;
				Set(id, 1); Set(id, "p0,p1,p2,p3,p4,p5", "itr");
				pegs[i] = Fill(Go<ente>(id, m.transform, i % 3 * 3 - 3, i < 3 ? 2 : -1));
				pegs[i].tipo = dt.tp.the_rotswap; pegs[i].id = id; pegs[i].draggable = true; pegs[i].rotaswapNoRot = true;
				if (i < 3) m.pioli.Add(pegs[i]);
				else {
					Set("h" + i, 1);
					ente h = Go<ente>("h" + i, m.transform, i % 3 * 3 - 3, -1, false);
					h.id = "h" + i; h.tipo = dt.tp.trigger;
					m.buchi.Add(h);
				}
			}
			Go<minigamePiramideReset>("reset", m.transform, -3, -4);
			Go<minigamePiramideSkip>("skip", m.transform, 3, -4);
		});
		// Home positions are taken before Open, which the AtHome checks compare against with a 0.1
		// tolerance.
		home = pegs.Select(g => g.transform.localPosition).ToArray();
		Open();
	}
	void Swap(int a, int b) { Drag(Scr(pegs[a]), Scr(pegs[b])); EngineHost.Run(0.8f); }
	bool AtHome() { return Enumerable.Range(0, 6).All(i => Vector3.Distance(pegs[i].transform.localPosition, home[i]) < 0.1f); }

	// Three swaps putting the pegs on the holes set the token.
	[Fact]
	public void PyramidThreeRightSwapsSetTheToken() {
		Pyramid();
		// Each top peg swaps with the peg standing on the hole below it.
		Swap(0, 3); Swap(1, 4); Swap(2, 5);
		Assert.Equal(1, K("pira_ok"));
	}

	// Three swaps leaving two pegs on holes send the pegs home; reset sends them home; skip solves.
	[Fact]
	public void PyramidPegCountResetAndSkip() {
		Pyramid();
		Swap(0, 3); Swap(1, 4);
		// This third swap is between two pegs already moved. The test expects the pegs to go home
		// after three swaps that leave only two of them on holes.
		Swap(0, 1);
		EngineHost.Run(1);
		Assert.True(AtHome());
		Assert.Equal(0, K("pira_ok"));
		Swap(2, 5);
		Assert.False(AtHome());
		Tap(GameObject.Find("reset").transform, 1);
		Assert.True(AtHome());
		Tap(GameObject.Find("skip").transform);
		Assert.Equal(1, K("pira_ok"));
	}

	vinaiogamePuls tank;
	/// <summary>
	/// Fondo and livello start at y -1 and cima is at y 1, so the level runs from -1 (empty) to 1
	/// (full). percA and percB set a 50/50 target.
	/// </summary>
	void Tank() {
		Boot(p => {
			Set("botte", 1);
			tank = Go<vinaiogamePuls>("tank", p, 0, 0);
			ente e = tank.gameObject.AddComponent<ente>();
			e.id = "botte"; e.tipo = dt.tp.puzzle;
			tank.token = "vino_ok"; tank.percA = tank.percB = 0.5f;
			Fill(tank);
			tank.flusso.gameObject.AddComponent<LineRenderer>();
			tank.riemp.gameObject.AddComponent<LineRenderer>();
			tank.fondo.localPosition = tank.livello.localPosition = new Vector3(0, -1, 0);
			tank.cima.localPosition = new Vector3(0, 1, 0);
			Go<vinaiogameReset>("reset", p, -5, -4).master = tank;
			Go<vinaiogameSkip>("skip", p, 5, -4).master = tank;
		});
	}
	/// <summary>
	/// Moves the tank to x before pouring. Ten taps fill it from -1 to 1, so each tap adds 0.2;
	/// five taps reach the 0 asserted below.
	/// </summary>
	void Pour(int n, float x) {
		tank.transform.localPosition = new Vector3(x, 0, 0);
		for (int i = 0; i < n; i++) Tap(tank, 0.7f);
		EngineHost.Run(1f);
	}
	float Level() { return tank.livello.localPosition.y; }

	// Half A and half B poured to full completes.
	[Fact]
	public void TankFullWithTheTargetMixCompletes() {
		Tank();
		Pour(5, -2);
		Assert.Equal(0f, Level(), 3);
		Pour(5, 0);
		Assert.Equal(1, K("vino_ok"));
		Assert.Equal(1f, Level(), 3);
	}

	// A full tank with any other mix drains, and the next pour starts from empty.
	[Theory]
	[InlineData(0, 10, 0)]
	public void TankWrongFullMixDrains(int a, int b, int c) {
		Tank();
		// Ten taps at x 0 fill the tank with one liquid alone, which is not the target mix, so it
		// drains to -1. A single tap afterwards gives -0.8, one 0.2 step from empty.
		Pour(a, -2); Pour(b, 0); Pour(c, 2);
		Assert.Equal(-1f, Level(), 3);
		Assert.Equal(0, K("vino_ok"));
		Pour(1, -2);
		Assert.Equal(-0.8f, Level(), 3);
	}

	// A tap beside the tank or on nothing pours nothing, reset drains it, skip fills it with the target mix and completes, and the tank then takes no more taps.
	[Fact]
	public void TankResetAndSkip() {
		Tank();
		TapNothing();
		Pour(3, 0);
		TapNothing();
		// A tap 3 units to the side adds nothing, so the three pours at x 0 leave the level at
		// -0.4.
		Tap(tank, 0.7f, 3);
		Assert.Equal(-0.4f, Level(), 3);
		Tap(GameObject.Find("reset").transform);
		Assert.Equal(-1f, Level(), 3);
		Tap(GameObject.Find("skip").transform, 1);
		Tap(tank);
		Assert.True(Level() > 0.8f);
		Assert.Equal(1, K("vino_ok"));
	}

	vucciriaFontanaGamePuls[] tl;
	/// <summary>
	/// Each digit of states becomes the initial value of one tile's key. Tiles are laid out three
	/// per row at x -2, 0, 2 on rows y 0 and 2. The two lines are written with space and with comma
	/// separators.
	/// </summary>
	void Fountain(string states, int minVal) {
		Boot(p => {
			vucciriaFontanaGameMaster m = Fill(new GameObject("fountain").AddComponent<vucciriaFontanaGameMaster>());
			m.transform.parent = p;
			m.token = "fonte_ok"; m.minVal = minVal; m.linee = new[] { "f0 f1 f2", "f3,f4,f5" };
			tl = new vucciriaFontanaGamePuls[6];
			for (int i = 0; i < 6; i++) {
				Set("f" + i, states[i] - '0');
				tl[i] = Go<vucciriaFontanaGamePuls>("f" + i, m.transform, i % 3 * 2 - 2, i / 3 * 2);
				tl[i].master = m; tl[i].id = "f" + i;
				tl[i].falseState = Sprite.Create("off", 1, 1); tl[i].trueState = Sprite.Create("on", 1, 1);
			}
		});
	}

	// A flip kept in its key leaving no run sets the token, then the board is locked.
	[Fact]
	public void FountainWithNoRunSetsTheToken() {
		Fountain("000010", 3);
		Tap(tl[1]);
		Assert.Equal(1, K("f1"));
		Assert.Equal("on", tl[1].GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal(1, K("fonte_ok"));
		Tap(tl[0]);
		Assert.Equal(0, K("f0"));
	}

	// A run of minVal equal tiles in any line keeps the fountain unsolved; a tap beside the tiles or on nothing flips none.
	[Theory]
	[InlineData("000000", 3, 0)]
	public void FountainRunOfMinValFails(string states, int minVal, int solved) {
		Fountain(states, minVal);
		// Flipping f1 gives 0 1 0 and 0 0 0; the second line is a run of three, so the fountain
		// stays unsolved.
		Tap(tl[1]);
		Assert.Equal(solved, K("fonte_ok"));
		TapNothing();
		// A tap 3 units right of f5 lands beside the board.
		Tap(tl[5], 0.1f, 3);
		Assert.Equal(1, K("f1"));
	}

	vetratacircle r1, r2;
	/// <summary>
	/// Only r1 has a slave, r2, so taps on r2 never turn r1.
	/// </summary>
	void Glass() {
		Boot(p => {
			r1 = Go<vetratacircle>("r1", p, -2, 0);
			r2 = Go<vetratacircle>("r2", p, 2, 0);
			r1.id = "r1"; r1.solution = 90; r1.slave = r2;
			r2.id = "r2"; r2.solution = 270;
			r1.step = r2.step = 1;
			Fill(r1); Fill(r2);
		});
	}

	// Taps on the right turn a ring and its slave the other way; both on their solutions set their keys.
	[Fact]
	public void RingsOnTheirSolutionSetTheirKeys() {
		Glass();
		// A tap 0.2 right of center turns r1 by 45 degrees and its slave by -45, giving 45 and
		// 315. A second tap reaches 90 and 270, both rings' solutions.
		Tap(r1, 1.6f, 0.2f);
		Assert.Equal(45f, r1.transform.eulerAngles.z, 2);
		Assert.Equal(315f, r2.transform.eulerAngles.z, 2);
		Tap(r1, 1.6f, 0.2f);
		Assert.Equal(1, K("r1"));
		Assert.Equal(1, K("r2"));
	}

	// A ring turned off its solution resets its key (a tap on its left turns it back).
	[Fact]
	public void RingOffItsSolutionResetsItsKey() {
		Glass();
		// Left taps turn r2 by -45: 0 to 315 to 270, which is its solution. A third tap gives 225
		// and clears its key.
		Tap(r2, 1.6f, -0.2f); Tap(r2, 1.6f, -0.2f);
		Assert.Equal(1, K("r2"));
		Assert.Equal(0f, r1.transform.eulerAngles.z, 2);
		Tap(r2, 1.6f, -0.2f);
		Assert.Equal(225f, r2.transform.eulerAngles.z, 2);
		Assert.Equal(0, K("r2"));
	}

	// A ring back on its solution after two whole turns sets its key.
	[Fact]
	public void RingBackOnItsSolutionAfterWholeTurnsSetsItsKey() {
		Glass();
		r2.solution = 0;
		// Sixteen 45-degree taps make 720 degrees, two whole turns, ending back on 0.
		for (int i = 0; i < 16; i++) Tap(r2, 1.6f, -0.2f);
		Assert.Equal(1, K("r2"));
	}

	noteDispatcher nd;
	noteReceiver[] rc;
	/// <summary>
	/// Each note fires at i*0.5+0.1 with a Stop 0.3 s later, and a final Play fires at the clip's
	/// end. For two notes that is Do 0.1, Stop 0.4, Mi 0.6, Stop 0.9, Play 1.4.
	/// </summary>
	static AnimationClip Tune(string name, params dt.nota[] notes) {
		AnimationClip c = new AnimationClip { name = name, length = notes.Length * 0.5f + 0.4f };
		for (int i = 0; i < notes.Length; i++) {
			c.AddEvent(new AnimationEvent { time = i * 0.5f + 0.1f, functionName = "esegui", intParameter = (int)notes[i] });
			c.AddEvent(new AnimationEvent { time = i * 0.5f + 0.4f, functionName = "esegui", intParameter = (int)dt.nota.Stop });
		}
		c.AddEvent(new AnimationEvent { time = c.length, functionName = "esegui", intParameter = (int)dt.nota.Play });
		return c;
	}
	void Notes() {
		Boot(p => {
			GameObject g = new GameObject("note", typeof(AudioSource));
			g.transform.parent = p;
			Animation a = g.AddComponent<Animation>();
			a.AddClip(Tune("seq_0", dt.nota.Do, dt.nota.Mi), "seq_0");
			a.AddClip(Tune("seq_1", dt.nota.Re), "seq_1");
			nd = g.AddComponent<noteDispatcher>();
			nd.starterId = "note_via"; nd.starterValue = 1; nd.gameComplete = "note_ok"; nd.tokenSkipButtonActive = "note_skip";
			nd.idleObj = Go("idle", g.transform, 0, 3, false).GetComponent<SpriteRenderer>();
			// The Do, Re and Mi receivers stand at x -2, 0 and 2.
			rc = new[] { dt.nota.Do, dt.nota.Re, dt.nota.Mi }.Select((n, i) => Go<noteReceiver>(n.ToString(), g.transform, i * 2 - 2, 0)).ToArray();
			rc[0].id = dt.nota.Do; rc[1].id = dt.nota.Re; rc[2].id = dt.nota.Mi;
		});
	}
	/// <summary>
	/// Waits up to 5 for playback to take the turn from the player, then up to 10 for the turn to
	/// come back.
	/// </summary>
	void Listen() { Assert.True(RunUntil(() => !nd.isPlayer, 5) && RunUntil(() => nd.isPlayer, 10)); }
	/// <summary>
	/// The finger is held for 0.2 s before release.
	/// </summary>
	void Play(int r) { FingerGestures.FingerDown(Scr(rc[r])); EngineHost.Run(0.2f); FingerGestures.FingerUp(Scr(rc[r])); EngineHost.Run(0.1f); }

	// Nothing plays until the starter key; both tunes repeated set the token.
	[Fact]
	public void RepeatedTunesSetTheToken() {
		Notes();
		EngineHost.Run(3);
		Assert.False(nd.GetComponent<Animation>().isPlaying);
		Set("note_via", 1);
		Listen();
		Assert.Equal(1, K("note_skip"));
		Play(0); Play(2);
		Listen();
		Play(1);
		EngineHost.Run(3);
		Assert.Equal(1, K("note_ok"));
	}

	// A wrong note plays the error run and the same tune again, to be repeated from its start; a note tapped during the run plays nothing.
	[Fact]
	public void WrongNoteReplaysTheTune() {
		Notes();
		Set("note_via", 1);
		Listen();
		var heard = new System.Collections.Generic.List<int>();
		nd.noteEvent += n => heard.Add((int)n);
		Play(0); Play(1); Play(1);
		Listen();
		// The first four events are dropped; the rest must be the error run followed by the
		// replayed tune.
		Assert.Equal(Enumerable.Range(0, 17).Reverse().Concat(new[] { -1, 0, -1, 4, -1, -2 }), heard.Skip(4));
		heard.Clear();
		Play(0); Play(2);
		Listen();
		Assert.Equal(new[] { 2, -1, -2 }, heard.Skip(4));
		Assert.Equal(0, K("note_ok"));
	}

	wpMaster wm;
	wpWalker[] wk;
	/// <summary>
	/// Each of the four walkers has its own three-node path at x -3, -1, 1, 3, with nodes at y -2,
	/// 0, 2, and starts on node 0. Only the last walker takes lateSpeed.
	/// </summary>
	void Altar(float lateSpeed = 1) {
		Boot(p => {
			wm = Fill(new GameObject("altare").AddComponent<wpMaster>());
			wm.transform.parent = Clup(p);
			wk = new wpWalker[4];
			for (int i = 0; i < 4; i++) {
				wpoint w = new GameObject("path" + i).AddComponent<wpoint>();
				w.transform.parent = wm.transform;
				w.wp = Enumerable.Range(0, 3).Select(n => Go("n" + i + n, w.transform, i * 2 - 3, n * 2 - 2, false).transform).ToList();
				wk[i] = Fill(Go<wpWalker>("w" + i, wm.transform, i * 2 - 3, -2));
				wk[i].waypath = w; wk[i].notmovepathpoint = 2;
			}
			wk[3].speed = lateSpeed;
			wpstarter s = Fill(Go<wpstarter>("start", wm.transform, -4, -5));
			s.walkers = wk; s.master = wm;
			wm.startButton = s.GetComponent<SpriteRenderer>(); wm.startButtonb = s.rendeb;
			Go<wpreset>("wreset", wm.transform, 0, -5).walkers = wk;
			Go<wpskip>("wskip", wm.transform, 4, -5).walkers = wk;
		});
		Open();
	}
	bool At(int node) { return wk.All(w => Vector3.Distance(w.transform.position, w.waypath.wp[node].position) < 0.1f); }
	/// <summary>
	/// Waits just 0.1 s, so movement checks follow with their own waits.
	/// </summary>
	void Press(string name) { Tap(GameObject.Find(name).transform, 0.1f); }

	// Started walkers arriving together complete.
	[Fact]
	public void WalkersArrivingTogetherComplete() {
		Altar();
		Press("start");
		EngineHost.Run(3);
		Assert.True(At(2));
		Assert.Equal(1, K("minigame_altare_completato"));
	}

	// A walker arriving after tempoMinimo sends all back and reopens the start; reset sends them back; skip completes.
	[Fact]
	public void LateWalkerSendsAllBackResetAndSkip() {
		Altar(0.4f);
		Press("start");
		EngineHost.Run(3);
		// At speed 0.4 the last walker lags, so only the first three have reached node 2 by this
		// point.
		Assert.True(wk.Take(3).All(w => Vector3.Distance(w.transform.position, w.waypath.wp[2].position) < 0.1f));
		Assert.True(RunUntil(() => At(0) && wm.startButton.enabled, 6));
		Assert.Equal(0, K("minigame_altare_completato"));
		Press("start");
		EngineHost.Run(1);
		Press("wreset");
		Assert.True(RunUntil(() => At(0) && wm.startButton.enabled, 3));
		Press("wskip");
		Assert.True(At(2));
		Assert.Equal(1, K("minigame_altare_completato"));
	}

	// A blocked walker dragged shakes with the blocked sound and ends at its start.
	[Fact]
	public void BlockedWalkerShakes() {
		Altar();
		wpWalker w = wk[1];
		w.notmove = true;
		// With notmove set, this drag toward node 1 should only shake the walker in place.
		FingerGestures.DragStart(Scr(w));
		EngineHost.Frame();
		FingerGestures.DragMove(Scr(w.waypath.wp[1]));
		EngineHost.Run(0.05f);
		Assert.True(wm.blocco.isPlaying);
		Assert.NotEqual(w.waypath.wp[0].position, w.transform.position);
		FingerGestures.DragEnd(Scr(w.waypath.wp[1]));
		EngineHost.Run(0.5f);
		Assert.Equal(w.waypath.wp[0].position, w.transform.position);
	}
}
