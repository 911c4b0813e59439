using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Obj = UnityEngine.Object;

// Help, diary, tasks, back and clock, played through the host's scenes with the scenes' own objects made here.
public class HudTests : GameTest {
	static gC G { get { return gC.gControl; } }
	static CMLGameKeys K { get { return UDEA.GameKeys; } }
	readonly List<string> seen = new List<string>();

	// Prefs with the difficulty, title, loader, start scene.
	void Enter(int diff = 0) {
		Prefs(diff: diff);
		Boot();
		EngineHost.LevelLoaded += seen.Add;
	}

	// The scene as it would hold its objects: the fitted background and the given entities under it.
	static void Scene(string name, int idx, Action<Transform> fill) {
		EngineHost.RegisterScene(name, idx, () => {
			fill(Scenes.Plane(name));
		});
	}

	static T Put<T>(Transform plane, string id, float x, float y) where T : Component {
		GameObject g = new GameObject(id, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(AudioSource));
		g.transform.parent = plane;
		g.transform.localPosition = new Vector3(x, y, 0);
		g.GetComponent<SpriteRenderer>().sprite = Sprite.Create(id, 1f, 1f);
		return g.AddComponent<T>();
	}

	static ente Ent(Transform plane, string id, dt.tp tipo, float x, float y = 0, bool pers = false) {
		ente e = Put<ente>(plane, id, x, y);
		e.id = id; e.tipo = tipo; e.entSound = e.GetComponent<AudioSource>(); e.showPersistent = pers;
		return e;
	}

	static void Go(string scene) {
		G.load(scene);
		Assert.True(RunUntil(() => Application.loadedLevelName == scene && sC.started, 10));
		EngineHost.Run(0.5f);
	}

	static void Click(string name) { Commands.Run("click " + name); }
	static void Tap(string id) { Vector3 p = sC.cameraMain.WorldToScreenPoint(GameObject.Find(id).transform.position); Commands.Run(FormattableString.Invariant($"tap {p.x} {p.y}")); }
	static standOutP[] Shine() { return Obj.FindObjectsOfType<standOutP>(); }
	static bool Ring(Component c) { return c.GetComponentsInChildren<ParticleSystem>().Any(p => p.isPlaying); }

	void Newspaper() {
		Scene("Due_Canti_01", 2, p => { Ent(p, "giornaleparte1_item", dt.tp.the_alenabled, -3); Ent(p, "giornaleparte2_item", dt.tp.the_alenabled, 3); });
		Enter();
	}

	[Fact] // The help button shows the open hint's text at its location and sparkles its items; a new hint set's open hint replaces it.
	public void HelpShowsTheHint() {
		Newspaper();
		Click("helpBtn");
		Assert.Equal("Pick up both halves of the newspaper and join them in the combiner.", G.ttx.testo.Text);
		Assert.Equal(2, Shine().Length);
		Assert.False(G.helpBtn.IsEnabled);
		HelpManager.ResetHints(new CML("<Hint>; hId=0; value=open; loc=; rqr=giornalecombinato_inserito=0; rloc=New hint."));
		Assert.Equal("New hint.", HelpManager.GetHint().onLocationMessage);
	}

	[Fact] // A taken item no longer sparkles; the hint's drag from its slot to the combiner does.
	public void HelpSparklesTheDrag() {
		Newspaper();
		Tap("giornaleparte1_item");
		EngineHost.Run(2);
		Assert.Contains(Obj.FindObjectsOfType<slot>(), s => s.id == "giornaleparte1");
		Click("helpBtn");
		Assert.Equal(new[] { "standOutP(Clone)", "standOutP2(Clone)" }, Shine().Select(s => s.name).OrderBy(n => n));
	}

	[Theory] // The help cooldown lasts the difficulty's helpcooldown_ seconds; 0 turns help off.
	[InlineData(0, 15f)]
	[InlineData(2, 0f)]
	public void CooldownByDifficulty(int diff, float secs) {
		Scene("Due_Canti_01", 2, p => Ent(p, "giornaleparte1_item", dt.tp.the_alenabled, 0));
		Enter(diff);
		Assert.Equal(secs > 0, G.helpBtn.IsEnabled);
		if (secs == 0) return;
		Click("helpBtn");
		EngineHost.Run(secs - 0.5f);
		Assert.False(G.helpBtn.IsEnabled);
		Assert.False(G.sparkhelp.isPlaying);
		EngineHost.Run(1f);
		Assert.True(G.helpBtn.IsEnabled);
		Assert.True(G.sparkhelp.isPlaying);
	}

	[Theory] // A satisfied hint unlocks the next; away from its location the wrong-location text shows and its gate, the clock or back shines; the chain's end shows nothing.
	[InlineData("gate")]
	[InlineData("clock_btn")]
	[InlineData("back_btn")]
	public void HintChainAndGates(string at) {
		Scene("Due_Canti_01", 2, p => { if (at == "gate") Ent(p, "Orologiaio_01", dt.tp.the_pass, 4, 2); });
		Enter();
		if (at == "clock_btn") K.Set("Due_Canti_01", "Orologiaio_01", "clock");
		Transform t = at == "gate" ? sC.enti[0].transform : GameObject.Find(at).transform;
		if (at != "gate") t.position = new Vector3(at == "back_btn" ? -5 : 5, 3, 0);
		K.Seti("giornalecombinato_inserito", 1);
		Click("helpBtn");
		Assert.Equal("Look for the clockmaker's workshop.", G.ttx.testo.Text);
		Assert.Equal(t.position, Shine().Single().transform.position);
		K.Seti("orologio_completo", 1);
		EngineHost.Run(6);
		Click("helpBtn");
		Assert.Empty(Shine());
		Assert.False(G.ttx.GetComponent<dfControl>().IsVisible);
	}

	// A hidden-object scene: two coins to find (hoA, hoB), hoC not shown, help pairs from "hlp".
	void HiddenObjects(string hlp) {
		Scene("Antiquario_ho1", 3, p => { foreach (string h in new[] { "hoA", "hoB", "hoC" }) Ent(p, h, dt.tp.the_hitem, h[2] * 3 - 200); });
		Enter();
		K.Set("Antiquario_ho1", "coins", "ho"); K.Set("Antiquario_ho1", hlp, "hlp");
		K.Set("coin", "coins", "type"); K.Set("coin", "l000604", "name"); K.Seti("coin", 2, "max"); K.Seti("coin", 0);
		K.Seti("hoA", 1); K.Seti("hoB", 1); K.Seti("hoC", 0); K.Set("hoA", "coin", "dest"); K.Set("hoB", "coin", "dest");
		Go("Antiquario_ho1");
	}

	[Theory] // In a hidden-object scene help shines along a random pair, or at a single object, whose keys are all 1.
	[InlineData("hoA>hoB,hoC", "hoB")]
	[InlineData("hoC>hoA,hoA", "hoA")]
	[InlineData("hoC,hoB>hoC", null)]
	public void HiddenObjectHelp(string hlp, string at) {
		HiddenObjects(hlp);
		Click("helpBtn");
		EngineHost.Run(1.2f);
		Assert.Equal(at == null ? null : (Vector3?)GameObject.Find(at).transform.position, Shine().SingleOrDefault()?.transform.position);
		Assert.Equal(at == null, G.helpBtn.IsEnabled);
	}

	[Theory] // After the idle time one persistent object (ente or persistentMe) shows its ring, at once with persistentHelp; none off screen, hovered, in a hidden-object scene or with help off.
	[InlineData("ente", 0, true)]
	[InlineData("me", 1, true)]
	[InlineData("ente", 2, false)]
	[InlineData("on", 2, true)]
	[InlineData("off", 0, false)]
	[InlineData("hover", 0, false)]
	[InlineData("ho", 0, false)]
	public void RandomPersistentHints(string kind, int diff, bool ring) {
		Component c = null;
		Scene("Antiquario_01", 4, p => c = kind == "me" ? Put<persistentMe>(p, "pers", 0, 0) : Ent(p, "pers", dt.tp.oggetto, kind == "off" ? 60 : 0, 0, true));
		Enter(diff);
		K.Seti("pers", 1);
		if (kind == "ho") K.Set("Antiquario_01", "x", "ho");
		if (kind == "on") K.Seti("persistentHelp", 1);
		Go("Antiquario_01");
		if (kind == "hover") Input.mousePosition = sC.cameraMain.WorldToScreenPoint(c.transform.position);
		Assert.Equal(kind == "on", Ring(c));
		EngineHost.Run(diff == 1 ? 31 : 16);
		Assert.Equal(ring, Ring(c));
	}

	[Fact] // A diaryByToken page is added once with the new-note notification; the diary opens on the last spread and turns pages.
	public void DiaryPages() {
		Scene("Antiquario_01", 4, p => {
			diaryByToken d = new GameObject("dbt").AddComponent<diaryByToken>();
			d.chiave = d.chiaveControllo = "letto"; d.campo = "value"; d.valore = "1"; d.campoControllo = "fatto"; d.pagDiarioA = "pag02"; d.pagDiarioB = ""; d.delay = 1f;
		});
		Enter();
		K.Seti("letto", 1); K.Seti("letto", 0, "fatto");
		Go("Antiquario_01");
		Assert.Equal("blank,pag01", K.Value("diaryelems"));
		EngineHost.Run(0.6f);
		Assert.Equal("blank,pag01,pag02", K.Value("diaryelems"));
		Assert.Equal(1, K.Valuei("letto", "fatto"));
		Assert.True(G.diaryNewNote.isPlaying && G.diaryIn.IsPlaying && G.penIn.IsPlaying);
		EngineHost.Run(3);
		Assert.True(G.spark.isPlaying);
		Assert.False(gC.guiOps);
		Click("diaryBtn");
		EngineHost.Run(2);
		Assert.True(G.panDiary.gameObject.activeSelf);
		Assert.Equal(new[] { "English_pag02", null }, new[] { G.diaryPagA.Texture?.name, G.diaryPagB.Texture?.name });
		Click("diaryNext");
		Assert.Equal(2, K.Valuei("diaryelems", "poz"));
		Click("diaryPrev");
		Assert.Equal(new[] { "blank", "English_pag01" }, new[] { G.diaryPagA.Texture?.name, G.diaryPagB.Texture?.name });
		Click("diaryBtn2");
		EngineHost.Run(2);
		Assert.False(G.panDiary.gameObject.activeSelf);
	}

	[Theory] // The diary opens on the last even spread: poz = (pages - 1) / 2 * 2.
	[InlineData(0, 0)]
	[InlineData(1, 2)]
	[InlineData(2, 2)]
	public void OpensOnTheLastSpread(int added, int poz) {
		Enter();
		for (int i = 0; i < added; i++) G.addToDiary("p" + i);
		EngineHost.Run(4);
		Click("diaryBtn");
		Assert.Equal(poz, K.Valuei("diaryelems", "poz"));
	}

	[Fact] // A task key set to 1 adds the task with its notice, 0 removes it; the list opens from the map button and closes on a tap.
	public void Tasks() {
		Enter();
		K.Seti("task_incontranonno", 1);
		Assert.Equal("task_incontranonno", K.Value("taskelems"));
		Assert.Equal("- Meet grandfather", G.taskListElenco.Text);
		EngineHost.Run(2.2f);
		Assert.True(G.taskNotifyTxt.gameObject.activeSelf);
		Assert.Equal(new[] { "New task", "Meet grandfather" }, new[] { G.taskNotifTitle.Text, G.taskNotifyTxt.Text });
		EngineHost.Run(5.2f);
		Assert.False(G.taskNotifyTxt.gameObject.activeSelf);
		K.Seti("task_incontranonno", 0);
		EngineHost.Run(2.2f);
		Assert.Equal("", K.Value("taskelems"));
		Assert.Equal("", G.taskListElenco.Text.Trim());
		Assert.Equal("Task completed", G.taskNotifTitle.Text);
		Click("mapBtn");
		EngineHost.Run(1);
		Assert.Equal(10f, G.taskListTitle.Parent.RelativePosition.x);
		Commands.Run("tap 500 300");
		EngineHost.Run(1);
		Assert.Equal(-300f, G.taskListTitle.Parent.RelativePosition.x);
	}

	[Fact] // The task list is rebuilt from taskelems on boot, without a notice, and the same task is not added twice.
	public void TasksRebuiltOnBoot() {
		string gs = Path.Combine(CopyResources(), "GameState.txt");
		File.WriteAllText(gs, File.ReadAllText(gs).Replace("<taskelems>; value=", "<taskelems>; value=task_incontranonno"));
		Enter();
		Assert.Equal("- Meet grandfather", G.taskListElenco.Text);
		K.Seti("task_incontranonno", 1);
		EngineHost.Run(2.5f);
		Assert.False(G.taskNotifyTxt.gameObject.activeSelf);
		Assert.Equal("task_incontranonno", K.Value("taskelems"));
	}

	[Fact] // Back goes to the scene's day destination through "vuota".
	public void Back() {
		Enter();
		K.Set("noback", "");
		K.Seti("noinput", 0);
		Click("back_btn");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Sagrato_giorno_02" && sC.started, 10));
		Assert.Equal(new[] { "vuota", "Sagrato_giorno_02" }, seen);
	}

	[Theory] // Back takes destd by day and destn by night, through "tunnel" for 3dg scenes; no destination for the hour: back is off.
	[InlineData(0, 0, "Biblioteca_01", "Biblioteca_01")]
	[InlineData(0, 1, "Biblioteca_01", "tunnel,Biblioteca_01")]
	[InlineData(1, 1, "Sagrato_giorno_02", "tunnel,Sagrato_giorno_02")]
	[InlineData(0, 0, "", "Due_Canti_01")]
	public void BackByDayAndNight(int day, int g3d, string dest, string scene) {
		Enter();
		K.Set("noback", ""); K.Set("Due_Canti_01", day == 0 ? dest : "Sagrato_giorno_02", "destn"); K.Seti("Due_Canti_01", g3d, "3dg");
		K.Seti("daystate", day);
		K.Seti("noinput", 0);
		Assert.Equal(dest != "", G.backBtn.IsEnabled);
		Click("back_btn");
		EngineHost.Run(5);
		Assert.Equal(scene, g3d == 1 ? string.Join(",", seen) : Application.loadedLevelName);
		if (g3d == 1) Assert.True(sC.started && sC.cameraMain.enabled);
	}

	[Theory] // The clock needs the lit lantern; it turns day to night and back and goes to the scene's clock destination.
	[InlineData(0, 1, 1, "day", "Due_Canti_01")]
	[InlineData(1, 1, 0, "night", "Orologiaio_01")]
	[InlineData(1, 0, 1, "day", "Orologiaio_01")]
	public void Clock(int lit, int day, int dayAfter, string face, string scene) {
		Enter();
		K.Seti("orologio_completo", 1); K.Set("Due_Canti_01", "Orologiaio_01", "clock"); K.Seti("daystate", day); K.Seti("lanterna_accesa", lit);
		Application.LoadLevel("Due_Canti_01");
		Assert.True(RunUntil(() => sC.started && G.clockBtn.IsVisible, 5));
		Click("clock_btn");
		Assert.Equal(dayAfter, K.Valuei("daystate"));
		Assert.Equal(face, G.statu.SpriteName);
		if (lit == 0) Assert.Equal("I need a lit lantern before changing the hour.", G.ttx.testo.Text);
		else Assert.Equal(day == 1 ? "icona_lanterna_accesa" : "icona_lanterna_spenta", K.Value("lanterna_accesa", "icon"));
		EngineHost.Run(3);
		Assert.Equal(scene, Application.loadedLevelName);
	}
}
