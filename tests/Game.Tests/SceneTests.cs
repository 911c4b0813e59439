using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using dt;

// Scene entry, taps on each entity kind, drag and drop onto each drop kind, on a scene the test builds.
public class SceneTests : GameTest {
	static gC G { get { return gC.gControl; } }
	static int V(string k, string f = "value") { return UDEA.GameKeys.Valuei(k, f); }
	static string Shown() { return G.ttx.GetComponent<dfControl>().IsVisible ? G.ttx.testo.Text : ""; }
	static slot Slot(string id) { return UnityEngine.Object.FindObjectsOfType<slot>().FirstOrDefault(s => s.id == id); }
	static Vector3 Pos(string n) { return GameObject.Find(n).transform.localPosition; }
	static Vector2 At(string n) { return Camera.main.WorldToScreenPoint(GameObject.Find(n).transform.position); }

	static void K(string text) {
		foreach (string l in text.Split('\n', StringSplitOptions.RemoveEmptyEntries)) {
			string[] p = l.Split(';');
			foreach (string f in p.Skip(1)) { int i = f.IndexOf('='); UDEA.GameKeys.Set(p[0].Trim(), f.Substring(i + 1), f.Substring(0, i).Trim()); }
		}
	}

	static void Scene(string keys, Action objs) {
		Boot();
		K(keys);
		EngineHost.RegisterScene("Antiquario_01", 4, () => {
			Scenes.Plane("s");
			objs();
		});
		G.load("Antiquario_01");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Antiquario_01" && sC.started, 5));
		EngineHost.Run(1);
	}

	static ente E(string id, tp kind, float x = 0, float y = 0, bool drag = false, int order = 1) {
		GameObject g = new GameObject(id);
		g.transform.parent = GameObject.Find("plane").transform;
		g.transform.localPosition = new Vector3(x, y, 0);
		SpriteRenderer r = g.AddComponent<SpriteRenderer>();
		r.sprite = Sprite.Create(id, 2, 2);
		r.sortingOrder = order;
		g.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
		AudioSource a = g.AddComponent<AudioSource>();
		a.clip = AudioClip.Create(id, 4410, 1, 44100, false, false);
		ente e = g.AddComponent<ente>();
		e.tipo = kind; e.id = id; e.draggable = drag; e.entSound = e.entRotSound = a;
		return e;
	}

	static void Tap(Vector2 p) { dfGUIManager.ActiveControl = null; FingerGestures.Tap(p); EngineHost.Run(1); }

	static void Drag(Vector2 from, Vector2 to, Action beforeEnd = null) {
		dfGUIManager.ActiveControl = null;
		FingerGestures.DragStart(from);
		for (int i = 0; i < 10; i++) { EngineHost.Frame(); FingerGestures.DragMove(to); }
		beforeEnd?.Invoke();
		FingerGestures.DragEnd(to);
		EngineHost.Run(1);
	}

	static void SlotDrag(string id, Vector2 to) {
		dfGUIManager.DoDragDrop(Slot(id).me, null);
		FingerGestures.DragStart(new Vector2(5, 5));
		EngineHost.Frame();
		FingerGestures.DragMove(to);
		EngineHost.Frame();
		FingerGestures.DragEnd(to);
		EngineHost.Run(1);
	}

	static void Held(string id) { G.inventoryCreate(UDEA.GameKeys.GetFirstNodeOfType(id)); }

	[Fact] // The scene is fitted, its act runs before entities are shown or hidden (a trigger moves away), the entry text counts down, it fades in.
	public void SceneEntry() {
		Scene("Antiquario_01; act=+ visite 1,= vetro 1; txt=l000100; txc=1\nvetro; value=0\nnascosto; value=0\ngrilletto; value=0",
			() => { E("vetro", tp.oggetto, -3); E("nascosto", tp.oggetto, 3); E("grilletto", tp.trigger, 0, 3); });
		Assert.Equal(1024f / (20 * 76.8f), GameObject.Find("plane").transform.localScale.x, 3);
		Assert.Equal(1, V("visite"));
		Assert.True(sC.enti.Single(e => e.id == "vetro").gameObject.activeSelf);
		Assert.False(sC.enti.Single(e => e.id == "nascosto").gameObject.activeSelf);
		Assert.Equal(100f, Pos("grilletto").x);
		Assert.Equal(babel.trd("l000100"), Shown());
		Assert.Equal(0, V("Antiquario_01", "txc"));
		Assert.Equal(0f, G.bigBlack.Opacity);
	}

	[Theory] // Back follows the day or night destination, the clock its scene field, the clock face the day state.
	[InlineData(1, "Due_Canti_01", "", "", true, false, "")]
	[InlineData(1, "", "Due_Canti_01", "x", false, true, "day")]
	[InlineData(0, "", "Due_Canti_01", "x", true, true, "night")]
	public void BackAndClock(int day, string destd, string destn, string clock, bool back, bool clk, string face) {
		Scene($"daystate; value={day}\norologio_completo; value=1\nAntiquario_01; destd={destd}; destn={destn}; clock={clock}", () => { });
		Assert.Equal(back, G.backBtn.IsEnabled);
		Assert.Equal(clk, G.clockBtn.IsEnabled && G.clockBtn.IsVisible);
		if (clk) Assert.Equal(face, G.statu.SpriteName);
	}

	[Fact] // Tapping an item takes it into the inventory (its slot arrives), runs its act and hides it.
	public void TapTakesItem() {
		Scene("chiave; value=1; dest=chiaveitem; act=+ preso 1\nchiaveitem; type=item; value=0; icon=ic", () => E("chiave", tp.the_alenabled));
		int inv = V("inventory");
		Tap(At("chiave"));
		Assert.Equal(new[] { 0, 1, 1, inv + 1 }, new[] { V("chiave"), V("chiaveitem"), V("preso"), V("inventory") });
		Assert.False(sC.enti[0].gameObject.activeSelf);
		Assert.NotNull(Slot("chiaveitem"));
	}

	[Theory] // Each tap kind's branch: lock with and without an item, text with action (brqr), a blocked item, tap-only actions (trqr/tact).
	[InlineData(tp.the_lock, "", 1, null)]
	[InlineData(tp.the_lock, "; itr=k; txt=l000100", 0, "l000100")]
	[InlineData(tp.the_venabls, "; brqr=a; txt=l000100; btxt=l000101\na; value=1", 1, "l000100")]
	[InlineData(tp.the_venabls, "; brqr=a; txt=l000100; btxt=l000101\na; value=0", 0, "l000101")]
	[InlineData(tp.the_alenabled, "; dest=xi; brqr=a; txt=l000101\na; value=0", 0, "l000101")]
	[InlineData(tp.trigger, "; trqr=a=2; tact=+ r 1\na; value=2", 1, null)]
	[InlineData(tp.trigger, "; trqr=a=2; tact=+ r 1\na; value=1", 0, null)]
	public void TapKinds(tp kind, string keys, int r, string txt) {
		Scene("x; value=1; act=+ r 1" + keys, () => E("x", kind));
		Tap(At("x"));
		Assert.Equal(r, V("r"));
		Assert.Equal(txt == null ? "" : babel.trd(txt), Shown());
	}

	[Theory] // Requirement strings "key=value,...": all must hold, a bare key means key=1, a bad number 0, empty passes.
	[InlineData("a=1,b=2", 1, 2, true)]
	[InlineData("a=1,b=2", 1, 1, false)]
	[InlineData("a,b", 1, 1, true)]
	[InlineData("a, b", 0, 1, false)]
	[InlineData("a=x", 0, 0, true)]
	[InlineData("", 0, 0, true)]
	public void Requirements(string brqr, int a, int b, bool taken) {
		Scene($"a; value={a}\nb; value={b}\nx; value=1; dest=xi; brqr={brqr}\nxi; type=item; value=0; icon=ic", () => E("x", tp.the_alenabled));
		Tap(At("x"));
		Assert.Equal(taken, Slot("xi") != null);
		Assert.Equal(taken ? 0 : 1, V("x"));
	}

	[Fact] // A neutral entity opens its close-up (act, eact when erqr holds); a tap on area_chiusura closes it, eact again.
	public void CloseUp() {
		Scene("vetrina; value=1; dest=zoom; act=+ visto 1\nzoom; value=0; erqr=visto; eact=+ e 1", () => {
			E("vetrina", tp.the_neutral, -4);
			E("zoom", tp.trigger, order: 50);
			GameObject a = new GameObject("area_chiusura");
			a.AddComponent<SpriteRenderer>();
			a.AddComponent<BoxCollider2D>().size = new Vector2(30, 30);
		});
		Tap(At("vetrina"));
		Assert.Equal(new[] { 1, 1, 1 }, new[] { V("visto"), V("zoom"), V("e") });
		Assert.Equal("zoom", sC.lastSelection.id);
		Assert.Equal(0.75f, GameObject.Find("zoom").transform.localScale.x, 3);
		Assert.Equal(0.5f, sC.occluder.color.a, 3);
		Tap(new Vector2(20, 740));
		Assert.Equal(new[] { 0, 2 }, new[] { V("zoom"), V("e") });
		Assert.Null(sC.lastSelection);
		Assert.Equal(100f, Pos("zoom").x);
	}

	[Theory] // A gate runs its act and goes through "vuota" on to its dest, or through "tunnel" (3D gate).
	[InlineData(false, "vuota,Orologiaio_01", "vuotadest")]
	[InlineData(true, "tunnel,Orologiaio_01", "tunneldest")]
	public void Gate(bool is3D, string levels, string destKey) {
		Scene("porta; value=1; dest=Orologiaio_01; act=+ passato 1", () => E("porta", tp.the_pass).isGate3D = is3D);
		List<string> seen = new List<string>();
		EngineHost.LevelLoaded += seen.Add;
		Tap(At("porta"));
		Assert.True(RunUntil(() => string.Join(",", seen) == levels, 10));
		Assert.Equal(1, V("passato"));
		Assert.Equal("Orologiaio_01", UDEA.GameKeys.Value(destKey));
	}

	[Fact] // Hidden objects: the list on entry (counter, found ones dimmed), each find counts, the last completes the scene's set.
	public void HiddenObjects() {
		Scene("Antiquario_01; ho=coin\nmoneta; type=coin; name=l000100; value=0; max=2\nvaso; type=coin; name=l000101; value=1; max=1\nm1; value=1; dest=moneta\nm2; value=1; dest=moneta",
			() => { E("m1", tp.the_hitem, -3); E("m2", tp.the_hitem, 3); });
		dfLabel[] hl = G.hScrl.GetComponentsInChildren<dfLabel>(true).OrderBy(l => l.ZOrder).ToArray();
		Assert.True(G.hPanel.gameObject.activeSelf);
		Assert.Equal(babel.trd("l000100") + " 0/2", hl[0].Text);
		Assert.Equal(0.25f, hl[1].Opacity);
		Tap(At("m1"));
		Assert.Equal(babel.trd("l000100") + " 1/2", hl[0].Text);
		Assert.Equal(0, V("coin_completed"));
		Tap(At("m2"));
		Assert.Equal(new[] { 2, 0, 1 }, new[] { V("moneta"), V("m2"), V("coin_completed") });
		Assert.Equal(0.25f, hl[0].Opacity);
		Assert.False(G.hPanel.gameObject.activeSelf);
		Assert.False(G.backBtn.IsEnabled);
	}

	[Theory] // A rotswap piece turns a quarter on a tap, unless it is set not to.
	[InlineData(false, 90f)]
	[InlineData(true, 0f)]
	public void Rotate(bool noRot, float z) {
		Scene("ruota; value=1", () => E("ruota", tp.the_rotswap).rotaswapNoRot = noRot);
		Tap(At("ruota"));
		Assert.Equal(z, GameObject.Find("ruota").transform.localEulerAngles.z, 2);
	}

	[Fact] // An entity dropped on a lock that wants it runs the lock's act and is used up.
	public void DragOntoLock() {
		Scene("porta; value=1; itr=chiave; act=+ aperta 1,- chiave 1\nchiave; value=1", () => { E("porta", tp.the_lock, 3); E("chiave", tp.oggetto, -3, 0, true); });
		Drag(At("chiave"), At("porta"));
		Assert.Equal(new[] { 1, 0 }, new[] { V("aperta"), V("chiave") });
		Assert.Equal("", UDEA.GameKeys.Value("carrier"));
	}

	[Theory] // Lock: a slot with the right item opens it (the slot is taken); a wrong item runs actfail, shows txtfail and goes back.
	[InlineData(true, true)]
	[InlineData(false, false)]
	[InlineData(true, false)]
	public void Lock(bool fromSlot, bool right) {
		Scene($"porta; value=1; itr={(right ? "chiave" : "altro")}; act=+ aperta 1,- chiave 1; actfail=+ fallito 1; txtfail=l000101\nchiave; type=item; value=1; icon=ic",
			() => { E("porta", tp.the_lock, 3); if (!fromSlot) E("chiave", tp.oggetto, -3, 0, true); });
		if (fromSlot) { Held("chiave"); SlotDrag("chiave", At("porta")); } else Drag(At("chiave"), At("porta"));
		Assert.Equal(new[] { right ? 1 : 0, right ? 0 : 1, right ? 0 : 1 }, new[] { V("aperta"), V("fallito"), V("chiave") });
		if (!right) Assert.Equal(babel.trd("l000101"), Shown());
		if (fromSlot) Assert.Equal(right, Slot("chiave") == null); else Assert.Equal(-3f, Pos("chiave").x, 3);
		Assert.Equal("", UDEA.GameKeys.Value("carrier"));
		Assert.Null(sC.currentSlot);
	}

	[Theory] // Dropper: the right item (one-shot: by its id before '_') is marked dropped and used up; a wrong one goes back.
	[InlineData(false, false, true)]
	[InlineData(true, false, true)]
	[InlineData(false, true, true)]
	[InlineData(true, false, false)]
	public void Dropper(bool fromSlot, bool oneShot, bool right) {
		string c = oneShot ? "mela_1" : "mela";
		Scene($"cesto; value=1; itr={(right ? "mela" : "pera")}\n{c}; type=item; value=1; icon=ic", () => {
			E("cesto", tp.zz_dropper, 3).dropperOneShot = oneShot;
			if (!fromSlot) E(c, tp.oggetto, -3, 0, true);
		});
		if (fromSlot) { Held(c); SlotDrag(c, At("cesto")); } else Drag(At(c), At("cesto"));
		Assert.Equal(right ? 1 : 0, V(oneShot ? "mela_cesto_dropped" : "mela_dropped"));
		Assert.Equal(new[] { right ? 0 : 1, oneShot ? 0 : 1 }, new[] { V(c), V("cesto") });
		if (fromSlot) Assert.Equal(right, Slot(c) == null);
		Assert.Equal("", UDEA.GameKeys.Value("carrier"));
	}

	[Fact] // A container takes an item that has a crd (it lies there, the container holds its crd); a second item, or one with no crd, goes back.
	public void Container() {
		Scene("scrigno; value=1\nmoneta; value=1; crd=oro\ngemma; value=1; crd=blu\nsasso; value=1",
			() => { E("scrigno", tp.the_container, 3, order: 2); E("moneta", tp.oggetto, -3, 0, true); E("gemma", tp.oggetto, -3, -4, true); E("sasso", tp.oggetto, -3, 4, true); });
		Drag(At("sasso"), At("scrigno"));
		Assert.Equal(new Vector2(-3, 4), (Vector2)Pos("sasso"));
		Assert.Equal("", UDEA.GameKeys.Value("carrier"));
		Drag(At("moneta"), At("scrigno"));
		Assert.Equal(Pos("scrigno").x, Pos("moneta").x, 3);
		Assert.Equal(new[] { "oro", "moneta", "scrigno_contained" },
			new[] { UDEA.GameKeys.Value("scrigno_contained"), UDEA.GameKeys.Value("scrigno_contained", "bring"), UDEA.GameKeys.Value("moneta", "cont") });
		Drag(At("gemma"), At("scrigno"));
		Assert.Equal(new Vector2(-3, -4), (Vector2)Pos("gemma"));
		Assert.Equal("oro", UDEA.GameKeys.Value("scrigno_contained"));
	}

	[Theory] // A pile takes pieces in order; full in the right order it completes (and stays so after the scene), in another it resets and the pieces come back.
	[InlineData(true)]
	[InlineData(false)]
	public void Pile(bool right) {
		Scene($"pila; value=1; sol=d0,d1; tstk=1; poc=-1; compltok=fatta; complelem=ok; bckelem=fondo; endelem=cima\nfatta; value=0\np0; value=1; post=0; dest={(right ? "d0" : "d1")}\np1; value=1; post=1; dest={(right ? "d1" : "d0")}",
			() => { E("pila", tp.zz_pila, 3); E("p0", tp.oggetto, -3, 0, true); E("p1", tp.oggetto, -3, -4, true); });
		Drag(At("p1"), At("pila"));
		Assert.Equal(new[] { 1, -1 }, new[] { V("p1"), V("pila", "poc") });
		Drag(At("p0"), At("pila"));
		Assert.Equal(new[] { 0, 1, 0 }, new[] { V("p0"), V("fondo"), V("pila", "poc") });
		Drag(At("p1"), At("pila"));
		int k = right ? 1 : 0;
		Assert.Equal(new[] { k, k, 1 - k, 1 - k, k, right ? 1 : -1, k }, new[] { V("fatta"), V("ok"), V("p0"), V("p1"), V("d0"), V("pila", "poc"), V("cima") });
		if (!right) Assert.Equal(-3f, Pos("p0").x, 3);
		G.load("Orologiaio_01");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Orologiaio_01", 10));
		Assert.Equal(new[] { k, k, k, 1 - k }, new[] { V("fatta"), V("ok"), V("cima"), V("p0") });
	}

	[Theory] // Rotswap: a piece dropped on a partner that lists it swaps places with it; one it does not list goes back.
	[InlineData("pA", 3f, -3f)]
	[InlineData("pC", -3f, 3f)]
	public void Swap(string itr, float a, float b) {
		Scene($"pA; value=1\npB; value=1; itr={itr}", () => { E("pA", tp.the_rotswap, -3, 0, true); E("pB", tp.the_rotswap, 3, 0, true); });
		Drag(At("pA"), At("pB"));
		Assert.Equal(new[] { a, b }, new[] { Pos("pA").x, Pos("pB").x });
	}

	[Theory] // A wrong drop (on no entity, on one that takes nothing, a slot on a container or pile, where nothing but the item lies, ended while a pinch starts) goes back, and input is free again; a drag from nothing moves nothing.
	[InlineData(false, tp.oggetto, false)]
	[InlineData(false, tp.oggetto, true)]
	[InlineData(true, tp.oggetto, false)]
	[InlineData(true, tp.oggetto, true)]
	[InlineData(true, tp.the_container, true)]
	[InlineData(true, tp.zz_pila, true)]
	[InlineData(false, tp.oggetto, false, "bare")]
	[InlineData(false, tp.oggetto, false, "pinch")]
	public void WrongDropGoesBack(bool fromSlot, tp kind, bool onEntity, string how = "") {
		Scene("sasso; type=item; value=1; icon=ic; crd=c\nmuro; value=1; trqr=muro; tact=+ t 1", () => { E("muro", kind, 3); if (!fromSlot) E("sasso", tp.oggetto, -3, 0, true); });
		Vector2 to = onEntity ? At("muro") : new Vector2(900, 600);
		if (fromSlot) { Held("sasso"); SlotDrag("sasso", to); }
		else if (how == "bare") NoPlane(() => { Drag(At("sasso"), to); Drag(new Vector2(100, 100), to); });
		else Drag(At("sasso"), to, how == "pinch" ? () => FingerGestures.PinchStart(to, -1f) : null);
		if (how == "pinch") { FingerGestures.PinchEnd(to); EngineHost.Run(0.5f); }
		Assert.Equal("", UDEA.GameKeys.Value("carrier"));
		if (fromSlot) Assert.NotNull(Slot("sasso")); else Assert.Equal(new Vector2(-3, 0), (Vector2)Pos("sasso"));
		Assert.Equal(1, V("sasso"));
		Tap(At("muro"));
		Assert.Equal(1, V("t"));
	}
}
