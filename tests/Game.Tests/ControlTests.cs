using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using dt;
using Object = UnityEngine.Object;

// Entity and action commands, the action table, pinch, pan and hover, inventory and combiner.
public class ControlTests : GameTest {
	/// <summary>
	/// Reassigned each time Due_Canti_01 is built; Ent parents entities to it, and the zoom and pan
	/// asserts read its scale and position, so it is only meaningful after Boot.
	/// </summary>
	static Transform plane;
	static gC G { get { return gC.gControl; } }

	/// <summary>
	/// The keys text goes right after the "&lt;CML Header&gt;" marker of GameState.txt, and actions
	/// and combs are appended after a newline, so an empty argument adds only a blank line; the
	/// empty clock field of the copied state is filled with Orologiaio_01.
	/// </summary>
	void Data(string keys, string actions = "", string combs = "") {
		string dir = CopyResources();
		string gs = Path.Combine(dir, "GameState.txt");
		File.WriteAllText(gs, File.ReadAllText(gs).Replace("clock=;", "clock=Orologiaio_01;").Replace("<CML Header>", "<CML Header>\n" + keys));
		File.AppendAllText(Path.Combine(dir, "ActionList.txt"), "\n" + actions);
		File.AppendAllText(Path.Combine(dir, "CombinerList.txt"), "\n" + combs);
	}

	/// <summary>
	/// The build callback finds the plane first and only then runs own, so own can place entities
	/// before the scene starts. After the base boot this runs frames until G.black stops playing,
	/// failing the test if that takes more than 20 seconds of engine time.
	/// </summary>
	static void Boot(Action own = null) {
		EngineHost.RegisterScene("Due_Canti_01", 2, () => {
			plane = Scenes.Plane("Due_Canti_01");
			own?.Invoke();
		});
		GameTest.Boot();
		Assert.True(RunUntil(() => !G.black.IsPlaying, 20));
	}

	/// <summary>
	/// Builds an entity of the shape the control code looks for: a 1x1 sprite with a box collider,
	/// an ente with the given id and tipo, and an AudioSource. order becomes the sprite's
	/// sortingOrder; PinchPanEdgeScroll gives the dragged piece 5 over the wall's 0.
	/// </summary>
	static ente Ent(string id, tp tipo, float x, float y, int order = 1) {
		GameObject g = new GameObject(id, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(AudioSource));
		g.transform.parent = plane;
		g.transform.localPosition = new Vector3(x, y, 0);
		SpriteRenderer r = g.GetComponent<SpriteRenderer>();
		r.sprite = Sprite.Create(id, 1f, 1f);
		r.sortingOrder = order;
		ente e = g.AddComponent<ente>();
		e.id = id;
		e.tipo = tipo;
		(e.entSound = g.GetComponent<AudioSource>()).clip = AudioClip.Create(id, 44100, 1, 44100, false, false);
		return e;
	}

	/// <summary>
	/// Screen point of the component through the game's main camera, used to aim taps, drags and
	/// the pointer at an entity.
	/// </summary>
	static Vector2 Scr(Component c) { return sC.cameraMain.WorldToScreenPoint(c.transform.position); }
	static void Click(dfControl c, float wait = 0.5f) { dfGUIManager.Click(c); FingerGestures.Tap(Vector2.zero); EngineHost.Run(wait); }
	/// <summary>
	/// A pinch at the screen centre (512,384) with a gap change of cm. One frame runs between start
	/// and move so the start is handled on its own frame; a second runs after the end. Positive cm
	/// is expected to reach maxscale, negative scenaScale.
	/// </summary>
	static void Pinch(float cm) { Vector2 c = new Vector2(512, 384); FingerGestures.PinchStart(c, cm); EngineHost.Frame(); FingerGestures.PinchMove(c, cm); FingerGestures.PinchEnd(c); EngineHost.Run(1f); }
	static int V(string k, string f = "value") { return UDEA.GameKeys.Valuei(k, f); }
	static void Set(string k, string v = "1") { UDEA.GameKeys.Set(k, v); }
	/// <summary>
	/// Null when no slot has the id, which the asserts use to check that a slot was removed.
	/// </summary>
	static slot Slot(string id) { return Object.FindObjectsOfType<slot>().FirstOrDefault(s => s.id == id); }
	/// <summary>
	/// Sorted, so the asserts do not depend on the order in which slots were created.
	/// </summary>
	static string[] Slots() { return Object.FindObjectsOfType<slot>().Select(s => s.id).OrderBy(s => s).ToArray(); }
	/// <summary>
	/// Drops the slot's control on combiner place comb, then runs half a second.
	/// </summary>
	static void Drop(string id, int comb) { dfGUIManager.DoDragDrop(Slot(id).me, gC.combSlots[comb].GetComponent<dfPanel>()); EngineHost.Run(0.5f); }

	// eC runs the action table on every key change: a001 completes, a002 unlocks, then completes and adds its diary page.
	[Fact]
	public void ActionTableFollowsKeyChanges() {
		Boot();
		Set("giornaleparte1_preso");
		Assert.Equal("open", aK.Actions[0].String("sts"));
		Set("giornaleparte2_preso");
		Assert.Equal("complete", aK.Actions[0].String("sts"));
		Assert.Equal(0, V("giornaleparte2_grafica"));
		Set("giornalecombinato_inserito");
		Assert.Equal("open", aK.Actions[1].String("sts"));
		Set("orologio_completo");
		Assert.Equal("complete", aK.Actions[1].String("sts"));
		// Completing the second action appends pag02 to the comma list held in diaryelems.
		Assert.EndsWith(",pag02", UDEA.GameKeys.Value("diaryelems"));
	}

	// Requirement strings (key=value, bare keys, -1 and unparsed values as 0) and the states locked, open, busy, complete.
	[Theory]
	[InlineData("locked", "k", "k", "+ x 1", "k=0", "locked", 0)]
	[InlineData("locked", "k", "k", "+ x 1", "k=1", "open", 0)]
	[InlineData("locked", "k", "k", "+ x 1", "k=1,t=1", "complete", 1)]
	[InlineData("open", "", "k=2,j", "+ x 1", "k=1,j=1", "open", 0)]
	[InlineData("open", "", "k=2,j", "= x 5,- x 1", "k=2,j=1", "complete", 4)]
	[InlineData("open", "", "k=-1", "+ x 1", "t=1", "complete", 1)]
	[InlineData("open", "", "k=abc", "+ x 1", "t=1", "complete", 1)]
	[InlineData("open", "", "", "+ x 1", "t=1", "open", 0)]
	[InlineData("open", "", "k", "+ x 1,+ x", "k=1", "busy", 1)]
	[InlineData("busy", "", "k", "+ x 1", "k=1", "busy", 0)]
	[InlineData("complete", "", "k", "+ x 1", "k=1", "complete", 0)]
	public void ActionRules(string sts, string stp, string rqr, string act, string keys, string after, int x) {
		// Runs without booting: a fresh key store, a one-action table with id t, and only an eC,
		// built and given one frame before the keys change. Worked case: rqr "k=2,j" with k=2 and
		// j=1 meets both requirements, so act "= x 5,- x 1" leaves x at 4 and the action complete;
		// with k=1 it stays open and x stays 0.
		UDEA.GameKeys = new CMLGameKeys();
		aK.Actions = new CML("<action>; id=t; sts=" + sts + "; stp=" + stp + "; rqr=" + rqr + "; act=" + act);
		EngineHost.Build(() => new GameObject("GUI", typeof(eC)));
		EngineHost.Frame();
		// Each entry is split at '=', so every entry in the data must carry a value or the [1]
		// index throws.
		foreach (string k in keys.Split(',')) Set(k.Split('=')[0], k.Split('=')[1]);
		Assert.Equal(after, aK.Actions[0].String("sts"));
		Assert.Equal(x, V("x"));
	}

	// An entity's commands: + - = mfield ghostclock pdiario itm rim snotifytut switchsprites closeup last zoom max sound.
	[Fact]
	public void EntityCommands() {
		// cmd's act list holds one command of each kind. b starts at 4, so "- b 1" gives 3. door's
		// dest is clup and clup starts at 0, so tapping door raises it to 1, and "closeup last 0"
		// later brings it back to 0.
		Data("<cmd>; value=1; act=+ a 2,- b 1,= c 5,mfield obj@desc x@y#z,mfield obj@note *,ghostclock on 0,pdiario add pag02,itm rim lanterna_accesa,snotifytut l000034 x,switchsprites 3 x,closeup last 0,zoom max 0.5,sound snd 0.2,+ a 9\n" +
			"<b>; value=4\n<obj>; note=n\n<door>; value=1; dest=clup\n<clup>; value=0\n<snd>; value=1");
		ente cmd = null, door = null, snd = null;
		Boot(() => {
			cmd = Ent("cmd", tp.the_lock, 6, 0); door = Ent("door", tp.the_neutral, -6, 0); snd = Ent("snd", tp.the_lock, 6, 4);
			Ent("clup", tp.trigger, 0, 0);
			plane.gameObject.AddComponent<SwitchSpritesProbe>();
		});
		Tap(door);
		// The clock button is enabled once the close-up is open; "ghostclock on 0" in cmd's list
		// is then expected to disable it.
		Assert.True(RunUntil(() => V("clup") == 1, 3));
		Assert.True(G.clockBtn.IsEnabled);
		Tap(cmd);
		Assert.Equal(new[] { 2, 3, 5 }, new[] { V("a"), V("b"), V("c") });
		// "mfield obj@desc x@y#z" is expected to write "x,y z" (@ to a comma, # to a space), and
		// "*" to clear the note field.
		Assert.Equal("x,y z", UDEA.GameKeys.Value("obj", "desc"));
		Assert.Equal("", UDEA.GameKeys.Value("obj", "note"));
		Assert.False(G.clockBtn.IsEnabled);
		Assert.EndsWith(",pag02", UDEA.GameKeys.Value("diaryelems"));
		// "itm rim lanterna_accesa" is expected to remove the item's slot and set its value to 0.
		Assert.Null(Slot("lanterna_accesa"));
		Assert.Equal(0, V("lanterna_accesa"));
		Assert.Equal("helpback", G.ttx.sfondo.SpriteName);
		Assert.Equal(babel.trd("l000034"), G.ttx.testo.Text);
		// The probe starts at -1, so 3 shows that "switchsprites 3 x" reached it.
		Assert.Equal(3, plane.GetComponent<SwitchSpritesProbe>().n);
		// The later commands (closeup, zoom, sound) are checked only after a second of engine
		// time.
		EngineHost.Run(1f);
		Assert.Equal(0, V("clup"));
		Assert.True(snd.entSound.isPlaying);
		Assert.Equal(sC.screenController.maxscale, plane.localScale.x);
	}

	// Action commands: mscore fadeto/clue/pause/replay, itm bck carrier mid-drag, zoom max and min, snotify.
	[Fact]
	public void ActionCommands() {
		// One action per command, t0 to t7, each open and requiring its own key m0 to m7, so each
		// Set below fires exactly one command.
		string[] acts = { "mscore fadeto 2", "mscore clue 0", "mscore pause x", "mscore replay x", "itm bck carrier", "zoom max 0.2", "zoom min 0", "snotify 0.5 l000200" };
		Data("<pezzo>; value=1", string.Join("\n", acts.Select((a, i) => "<action>; id=t" + i + "; sts=open; rqr=m" + i + "; act=" + a)));
		ente pezzo = null;
		Boot(() => { pezzo = Ent("pezzo", tp.the_lock, 3, -3); pezzo.draggable = true; });
		// The asserts expect the faded music on one of the first two sources and the clue music on
		// the third.
		AudioSource[] ch = sC.mM.GetComponents<AudioSource>();
		Set("m0");
		Assert.Equal(2, V("currentmusic"));
		EngineHost.Run(2f);
		Assert.Contains(ch.Take(2), s => s.isPlaying && s.clip.name == "musica_2");
		Set("m1");
		EngineHost.Run(1f);
		Assert.True(ch[2].isPlaying && ch[2].clip.name == "musica_0");
		Set("m2");
		EngineHost.Run(1.5f);
		Assert.DoesNotContain(ch.Take(2), s => s.isPlaying);
		Set("m3");
		EngineHost.Run(1.5f);
		Assert.Contains(ch.Take(2), s => s.isPlaying);
		// pezzo is dragged left over ten frames and never released, so "itm bck carrier" is tested
		// mid-drag: carrier must be cleared and pezzo must be back at its starting local position.
		Vector3 home = pezzo.transform.localPosition;
		dfGUIManager.ActiveControl = null;
		FingerGestures.DragStart(Scr(pezzo));
		for (int i = 1; i <= 10; i++) { EngineHost.Frame(); FingerGestures.DragMove(new Vector2(512 - 20 * i, 300)); }
		Assert.Equal("pezzo", UDEA.GameKeys.Value("carrier"));
		Assert.NotEqual(home, pezzo.transform.localPosition);
		Set("m4");
		EngineHost.Run(1f);
		Assert.Equal("", UDEA.GameKeys.Value("carrier"));
		Assert.Equal(home, pezzo.transform.localPosition);
		sC s = sC.screenController;
		Set("m5");
		EngineHost.Run(0.5f);
		Assert.Equal(s.maxscale, plane.localScale.x);
		// After "zoom max" a pinch with -1 must ease down from maxscale. Pinch(1f) zooms back in,
		// and "zoom min 0" then sets scenaScale within one frame.
		PinchEases(-1f);
		Pinch(1f);
		Set("m6");
		EngineHost.Frame();
		Assert.Equal(s.scenaScale, plane.localScale.x);
		PinchEases(1f);
		Set("m7");
		// "snotify 0.5" delays its text, so it is not shown at once but is shown a second later.
		Assert.NotEqual(babel.trd("l000200"), G.ttx.testo.Text);
		EngineHost.Run(1f);
		Assert.Equal(babel.trd("l000200"), G.ttx.testo.Text);
	}

	// Pinch in, pan only when zoomed, edge scroll while dragging when zoomed, pinch out.
	[Fact]
	public void PinchPanEdgeScroll() {
		Data("<muro>; value=1\n<pezzo>; value=1");
		ente pezzo = null;
		// The 30x30 wall at order 0 lies under everything, so drags begin on scene content; pezzo
		// at order 5 is the draggable piece above it.
		Boot(() => { Ent("muro", tp.the_neutral, 0, 0, 0).GetComponent<BoxCollider2D>().size = new Vector2(30, 30); pezzo = Ent("pezzo", tp.the_neutral, 1, 1, 5); pezzo.draggable = true; });
		sC s = sC.screenController;
		Vector3 fit = plane.position;
		// At the fit scale a 200-pixel drag is expected to leave the plane where it is.
		Drag(new Vector2(512, 384), new Vector2(312, 384), 5);
		Assert.Equal(fit, plane.position);
		Pinch(1f);
		Assert.Equal(s.maxscale, plane.localScale.x);
		Vector3 zoomed = plane.position;
		Drag(new Vector2(512, 384), new Vector2(312, 384), 5);
		// Zoomed in, the same 200-pixel leftward drag moves the plane 200/76.8 ≈ 2.60 units left
		// (checked to two decimals).
		Assert.Equal(zoomed.x - 200f / 76.8f, plane.position.x, 2);
		zoomed = plane.position;
		Drag(Scr(pezzo), new Vector2(50, 384), 5);
		// Holding pezzo at x=50, near the left edge, scrolls the plane right by 0.2 on each of the
		// five drag frames: 5 × 0.2 = 1.0 unit.
		Assert.Equal(zoomed.x + 5 * 0.2f, plane.position.x, 2);
		Pinch(-1f);
		Assert.Equal(s.scenaScale, plane.localScale.x);
		// Pinching out restores scenaScale and the fit x, to three decimals.
		Assert.Equal(fit.x, plane.position.x, 3);
	}

	// A pinch after the actions' zoom eases from the scale they set, and ends at the other one.
	static void PinchEases(float cm) {
		// 0.1 seconds after the start, the scale must lie strictly inside (scenaScale, maxscale)
		// with a 0.01 margin, which shows the change is eased and not instant. A second after the
		// end, it must sit at maxscale for cm > 0 and at scenaScale otherwise.
		sC s = sC.screenController;
		FingerGestures.PinchStart(new Vector2(512, 384), cm);
		EngineHost.Run(0.1f);
		Assert.InRange(plane.localScale.x, s.scenaScale + 0.01f, s.maxscale - 0.01f);
		FingerGestures.PinchEnd(new Vector2(512, 384));
		EngineHost.Run(1f);
		Assert.Equal(cm > 0 ? s.maxscale : s.scenaScale, plane.localScale.x);
	}

	static void Drag(Vector2 from, Vector2 to, int moves) {
		// Clearing the GUI focus sends the press to the scene. Each move gets its own frame, and
		// all moves go to the same point, so the first move carries the whole distance.
		dfGUIManager.ActiveControl = null;
		FingerGestures.DragStart(from);
		for (int i = 1; i <= moves; i++) { EngineHost.Frame(); FingerGestures.DragMove(to); }
		FingerGestures.DragEnd(to);
		EngineHost.Run(1f);
	}

	// The hover cursor by what lies under the pointer (shown entities by kind, persistentMe, nothing, input locked).
	[Fact]
	public void HoverCursor() {
		(tp t, bool show, bool talk, int cur)[] kinds = { (tp.slot, true, true, 2), (tp.slot, true, false, 1), (tp.persistente, true, false, 3),
			(tp.oggetto, true, false, 4), (tp.the_lock, true, false, 1), (tp.oggetto, false, false, 0), (tp.menuTrn, true, false, 0) };
		// One key e0 to e6 with value 1 for each kind below.
		Data(string.Concat(kinds.Select((k, i) => "<e" + i + ">; value=1\n")));
		ente[] es = new ente[kinds.Length];
		GameObject pm = null;
		Boot(() => {
			// Entities sit in a row from x=-8 in steps of 2 at y=3, so the pointer never meets two
			// at once. Expected cursors: talking slot 2, plain slot 1, persistente 3, shown
			// oggetto 4, the_lock 1, hidden oggetto 0, menuTrn 0.
			for (int i = 0; i < kinds.Length; i++) { es[i] = Ent("e" + i, kinds[i].t, -8 + 2 * i, 3); es[i].showPersistent = kinds[i].show; es[i].cursoreTalkMe = kinds[i].talk; }
			pm = new GameObject("pm", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(persistentMe));
			pm.transform.parent = plane;
			pm.transform.localPosition = new Vector3(0, -4, 0);
		});
		Texture2D[] c = sC.screenController.cursori;
		// One frame after each pointer move; cursors are compared by reference against sC.cursori.
		for (int i = 0; i < kinds.Length; i++) { Input.mousePosition = Scr(es[i]); EngineHost.Frame(); Assert.Same(c[kinds[i].cur], Cursor.current); }
		Input.mousePosition = Scr(pm.transform); EngineHost.Frame();
		Assert.Same(c[1], Cursor.current);
		// At (512,10) the expected cursor is the default one, index 0.
		Input.mousePosition = new Vector2(512, 10); EngineHost.Frame();
		Assert.Same(c[0], Cursor.current);
		Input.mousePosition = Scr(es[3]); EngineHost.Frame();
		// With noinput set, the pointer over e3, which normally gives cursor 4, must give cursor
		// 0.
		Set("noinput");
		EngineHost.Frame();
		Assert.Same(c[0], Cursor.current);
	}

	// Cold-started lantern, two items taken into slots, dropped in the combiner and combined by CombinerList.
	[Fact]
	public void TakeAndCombine() {
		ente p1 = null, p2 = null;
		// No Data call, so the default game data is used; both items are of kind the_alenabled.
		Boot(() => { p1 = Ent("giornaleparte1_item", tp.the_alenabled, -3, -2); p2 = Ent("giornaleparte2_item", tp.the_alenabled, 3, -2); });
		Assert.Equal("icona_lanterna_spenta", Slot("lanterna_accesa").icona.SpriteName);
		Tap(p1);
		Tap(p2);
		EngineHost.Run(1f);
		// Slot ids drop the "_item" of the tapped entities, and the tapped entity is deactivated.
		Assert.Equal(new[] { "giornaleparte1", "giornaleparte2", "lanterna_accesa" }, Slots());
		Assert.Equal("giornaleparte2", Slot("giornaleparte2").icona.SpriteName);
		Assert.False(p1.gameObject.activeSelf);
		// The parts go into places 0 and 1. Combining replaces them with giornalecombinato, leaves
		// inventory at 2 and completes the first CombinerList row.
		Click(G.cmbbtn);
		Drop("giornaleparte1", 0);
		Drop("giornaleparte2", 1);
		Click(G.cmbactbtn, 1f);
		Assert.Equal(new[] { "giornalecombinato", "lanterna_accesa" }, Slots());
		Assert.Equal(new[] { 1, 0, 0, 2 }, new[] { V("giornalecombinato"), V("giornaleparte1"), V("giornaleparte2"), V("inventory") });
		Assert.Equal("complete", CMB.Combiner[0].String("sts"));
	}

	// A taken place sends its slot back; one item shows no combine button; no combination sends all back.
	[Fact]
	public void CombinerSendsBack() {
		// giornaleparte1 starts with value 1, so its slot is present from the start.
		Data("<giornaleparte1>; type=item; value=1; limbo=0; icon=g1; max=1; zord=1");
		Boot();
		Click(G.cmbbtn);
		Drop("lanterna_accesa", 0);
		// Dropping on a taken place keeps the newcomer and sends the previous slot back to
		// invScrl.
		Drop("giornaleparte1", 0);
		Assert.Same(Slot("giornaleparte1"), gC.combSlots[0].droppedSlot);
		Assert.Same(G.invScrl.transform, Slot("lanterna_accesa").transform.parent);
		Assert.False(G.cmbactbtn.IsVisible);
		Drop("lanterna_accesa", 1);
		Assert.True(G.cmbactbtn.IsVisible);
		// No CombinerList row matches this pair, so both slots go back with their values unchanged
		// and the row stays open.
		Click(G.cmbactbtn, 1f);
		Assert.All(gC.combSlots, c => Assert.Null(c.droppedSlot));
		Assert.All(Object.FindObjectsOfType<slot>(), s => Assert.Same(G.invScrl.transform, s.transform.parent));
		Assert.Equal(new[] { 1, 1 }, new[] { V("lanterna_accesa"), V("giornaleparte1") });
		Assert.Equal("open", CMB.Combiner[0].String("sts"));
	}

	// slot zoom (one at a time), slots locked with input, a limbo item gets its slot when the scene is left.
	[Fact]
	public void SlotZoomLockLimbo() {
		// giornaleparte2 starts in limbo (value 0, limbo 1); gate leads to Sagrato_giorno_02.
		Data("<giornaleparte1>; type=item; value=1; limbo=0; icon=g1; max=1; zord=1\n<giornaleparte2>; type=item; value=0; limbo=1; icon=g2; max=1; zord=0\n<gate>; value=1; dest=Sagrato_giorno_02");
		ente gate = null;
		Boot(() => gate = Ent("gate", tp.the_pass, 0, 0));
		slot l = Slot("lanterna_accesa"), g = Slot("giornaleparte1");
		Click(l.me);
		Assert.True(l.zoomed);
		Assert.Equal(l.zoomScala, l.icona.transform.localScale.x);
		// Zooming one slot unzooms the other; a second click unzooms it.
		Click(g.me);
		Assert.True(g.zoomed && !l.zoomed);
		Click(g.me);
		Assert.False(g.zoomed);
		// noinput halves the slots' opacity, and the click and drop below must then have no
		// effect.
		Set("noinput");
		Assert.Equal(0.5f, l.me.Opacity);
		Click(l.me);
		Drop("lanterna_accesa", 0);
		Assert.False(l.zoomed);
		Assert.Null(gC.combSlots[0].droppedSlot);
		Set("noinput", "0");
		Assert.Equal(1f, l.me.Opacity);
		// Leaving through gate gives the limbo item its slot, with value 1, limbo 0 and ZOrder
		// 100.
		Tap(gate);
		Assert.True(RunUntil(() => Slot("giornaleparte2") != null, 5));
		Assert.Equal(new[] { 1, 0 }, new[] { V("giornaleparte2"), V("giornaleparte2", "limbo") });
		Assert.Equal(100, Slot("giornaleparte2").me.ZOrder);
	}

	// The inventory and combiner panels open and close with their buttons; the inventory scrolls by one slot.
	[Fact]
	public void PanelsAndScroll() {
		Boot();
		Func<float> inv = () => G.panCentro.Position.y, cmb = () => G.panBack.RelativePosition.y;
		// Closed positions are -700 for the inventory and 768 for the combiner. Opening the
		// combiner also opens the inventory, and closing it leaves the inventory open.
		Assert.Equal(new[] { -700f, 768f }, new[] { inv(), cmb() });
		Click(G.invbtn);
		Assert.Equal(-620f, inv());
		Click(G.invbtn);
		Assert.Equal(-700f, inv());
		Click(G.cmbbtn);
		Assert.Equal(new[] { -620f, 620f }, new[] { inv(), cmb() });
		Click(G.cmbbtn);
		Assert.Equal(new[] { -620f, 768f }, new[] { inv(), cmb() });
		Click(G.scrlDx);
		// One scroll step is 63 pixels.
		Assert.Equal(63f, G.invScrl.ScrollPosition.x);
		Click(G.scrlSx);
		Assert.Equal(0f, G.invScrl.ScrollPosition.x);
	}
}

/// <summary>
/// Records the argument of the last switchSprites call it receives; -1 means none yet.
/// </summary>
public class SwitchSpritesProbe : MonoBehaviour {
	public int n = -1;
	void switchSprites(int i) { n = i; }
}
