/*
 * Creates small game helper components, each on a fresh object in the running scene, then drives
 * them through messages, taps, key writes or scene loads. After advancing engine time, the tests
 * check audio channels, the shared text panel, game keys and analytics events. New builds each
 * object inside EngineHost.Build, so the init callback fills fields before the component starts. K
 * and Tap are shortcuts over the game keys and finger gestures. Most tests call Boot first, so the
 * music manager, text panel and keys exist. Timing checks rely on EngineHost.Run advancing by the
 * seconds given.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using Xunit;
using Object = UnityEngine.Object;

// Music, texts, the generic minigame button and the scene helpers, on the booted game.
public class HelperTests : GameTest {
	// Title (the music manager begins as the title does), loader, start scene.
	// A helper on its own object in the live scene; init runs before Awake.
	static T New<T>(string name, Action<T> init = null, params Type[] with) where T : Component {
		// c is assigned inside the Build callback; callers use the returned component at once.
		T c = null;
		EngineHost.Build(() => {
			GameObject g = new GameObject(name, with);
			// A sprite is given only when a SpriteRenderer was requested (as with Tappable), so
			// the renderer and collider have a 1×1 sprite named after the object.
			if (g.GetComponent<SpriteRenderer>()) g.GetComponent<SpriteRenderer>().sprite = Sprite.Create(name, 1, 1);
			c = g.AddComponent<T>();
			init?.Invoke(c);
		});
		return c;
	}
	/// <summary>
	/// Renderer plus 2D box collider, the pair a helper needs to be hit by a tap.
	/// </summary>
	static readonly Type[] Tappable = { typeof(SpriteRenderer), typeof(BoxCollider2D) };
	/// <summary>
	/// Reads a key's field as an int; the field defaults to "value".
	/// </summary>
	static int K(string k, string f = "value") { return UDEA.GameKeys.Valuei(k, f); }
	/// <summary>
	/// Clears the active GUI control and converts the world point to screen coordinates with the
	/// main camera. One frame then runs so handlers react before any assertion.
	/// </summary>
	static void Tap(Vector3 world) { dfGUIManager.ActiveControl = null; FingerGestures.Tap(Camera.main.WorldToScreenPoint(world)); EngineHost.Frame(); }
	static textMe Ttx { get { return gC.gControl.ttx; } }
	/// <summary>
	/// The text panel's GUI control being visible stands for "a message is up".
	/// </summary>
	static bool Shown { get { return Ttx.GetComponent<dfControl>().IsVisible; } }

	[Fact] // Begin, a change on the next beat with a crossfade, a comment, a change at once, volume, pause and continue with fades.
	public void Music() {
		Boot();
		musicManager m = sC.mM;
		AudioSource[] ch = m.GetComponents<AudioSource>();
		// Channel layout after boot: source 1 carries the title track and source 0 is empty.
		Assert.True(m.hasBegun && ch[1].isPlaying && ch[1].clip.name == "musica_1" && ch[0].clip == null);
		m.mGetin(2);
		// mGetin records currentmusic at once but does not start source 0 yet; the new track
		// begins on the next beat, within 0.3 s.
		Assert.True(K("currentmusic") == 2 && !ch[0].isPlaying);
		Assert.True(RunUntil(() => ch[0].isPlaying, 0.3f));
		Assert.Equal("musica_2", ch[0].clip.name);
		EngineHost.Run(0.5f);
		// Halfway through the crossfade, the old channel sits between full and silent. By about
		// 1.1 s it is cleared and stopped.
		Assert.InRange(ch[1].volume, 0.05f, 0.45f);
		EngineHost.Run(0.6f);
		Assert.True(ch[1].clip == null && !ch[1].isPlaying);
		// With the second argument true, the track plays on source 2 over the running music, and
		// currentmusic keeps its value of 2.
		m.mGetin(0, true);
		Assert.True(RunUntil(() => ch[2].isPlaying, 0.3f));
		Assert.True(ch[2].clip.name == "musica_0" && ch[0].isPlaying && K("currentmusic") == 2);
		// mGetinNow switches without waiting: source 1 plays and source 0 stops in the same call.
		m.mGetinNow(1);
		Assert.True(ch[1].isPlaying && !ch[0].isPlaying && K("currentmusic") == 1);
		m.setMusicVolume(0.8f);
		Assert.Equal(0.8f, ch[1].volume);
		pauseandplay p = New<pauseandplay>("pp");
		// pausaMusica fades out: at 0.5 s the source still plays below 0.6, and by 1.1 s it has
		// stopped. continuaMusica restarts at once and fades back to the set 0.8 within 1.1 s,
		// checked to two decimals.
		p.SendMessage("pausaMusica");
		EngineHost.Run(0.5f);
		Assert.True(ch[1].isPlaying && ch[1].volume < 0.6f);
		EngineHost.Run(0.6f);
		Assert.False(ch[1].isPlaying);
		p.SendMessage("continuaMusica");
		Assert.True(ch[1].isPlaying);
		EngineHost.Run(1.1f);
		Assert.Equal(0.8f, ch[1].volume, 2);
	}

	[Theory] // noMusic mutes its source on levels 7 and 10 and keeps it low elsewhere.
	[InlineData("Biblioteca_01", 0f)]
	[InlineData("Orologiaio_01", 0.025f)]
	public void NoMusic(string scene, float vol) {
		// The source is kept across the load so its volume can be read once the new scene is up.
		AudioSource a = New<noMusic>("sottofondo", null, typeof(AudioSource)).GetComponent<AudioSource>();
		Object.DontDestroyOnLoad(a.gameObject);
		EngineHost.Frame();
		Application.LoadLevel(scene);
		EngineHost.Frame();
		Assert.Equal(vol, a.volume);
	}

	[Fact] // A notification at once goes away after its reading time; popMessage shows once per token after its delay and a tap closes it; an animation event fades a dialogue in.
	public void Texts() {
		Boot();
		Ttx.showText("ciao", "helpback");
		Assert.True(Shown && Ttx.testo.Text == "ciao" && Ttx.sfondo.SpriteName == "helpback");
		// The notification is still up at 3.1 s and gone by 3.3 s, so its reading time for this
		// text falls between them.
		EngineHost.Run(3.1f);
		Assert.True(Shown);
		EngineHost.Run(0.2f);
		Assert.False(Shown);
		// Message code, token key and a 1 s delay. Nothing shows at 0.9 s, the text is up by 1.1
		// s, and the token is then 1.
		popMessage pm = New<popMessage>("pm", x => { x.msg = "l000200"; x.tokenControllo = "pm_tok"; x.ritardo = 1f; });
		pm.SendMessage("popped");
		EngineHost.Run(0.9f);
		Assert.False(Shown);
		EngineHost.Run(0.2f);
		Assert.True(Shown && Ttx.testo.Text == "Meet grandfather" && Ttx.sfondo.SpriteName == "invback_faded" && K("pm_tok") == 1);
		dfGUIManager.Click(Ttx.GetComponent<dfControl>());
		Assert.False(Shown);
		// With the token already at 1, a second pop shows nothing even after 1.5 s.
		pm.SendMessage("popped");
		EngineHost.Run(1.5f);
		Assert.False(Shown);
		dfLabel dl = gC.gControl.dlg.GetComponent<dfLabel>();
		AnimationClip c = new AnimationClip { name = "parla", length = 1f };
		// A single event at 0.1 s calls showDialogue. At 0.4 s the label is still fading in with
		// empty text, and it reaches full opacity within 1.5 s.
		c.AddEvent(new AnimationEvent { time = 0.1f, functionName = "showDialogue", stringParameter = "l000101" });
		New<dialogueAnimEvent>("attore", x => x.gameObject.AddComponent<Animation>().AddClip(c, "parla")).GetComponent<Animation>().Play();
		EngineHost.Run(0.4f);
		Assert.True(dl.Opacity < 1f && dl.Text == "");
		Assert.True(RunUntil(() => dl.Opacity == 1f, 1.5f));
		Assert.Equal("Via dei Due Canti. Grandfather is waiting.", dl.Text);
	}

	[Theory] // babel gives the system language's text, else the default language's, else nothing.
	[InlineData(SystemLanguage.Italian, "l000200", "Incontra il nonno")]
	[InlineData(SystemLanguage.French, "l000200", "Meet grandfather")]
	[InlineData(SystemLanguage.Italian, "l999999", "")]
	public void Babel(SystemLanguage lang, string code, string text) {
		// The language is set before Boot so that sC.sysLang is taken from it. An unknown code
		// yields an empty string.
		Application.systemLanguage = lang;
		Boot();
		Assert.Equal(lang.ToString(), sC.sysLang);
		Assert.Equal(text, babel.trd(code));
	}

	[Theory] // popMessageSpecial shows on equal (logica) or on not equal; onLoadMessageSpecial shows on a load only on equal.
	[InlineData(true, 2, true)]
	[InlineData(true, 1, false)]
	[InlineData(false, 1, true)]
	[InlineData(false, 2, false)]
	public void SpecialMessages(bool logica, int val, bool shown) {
		Boot();
		Ttx.goAway();
		UDEA.GameKeys.Seti("ms_tok", val);
		// With valoreControllo 2, logica true shows when the key equals 2 and false shows when it
		// differs. For example, (false, 1) gives 1 ≠ 2, so the message shows.
		New<popMessageSpecial>("pms", x => { x.msg = "l000200"; x.tokenControllo = "ms_tok"; x.valoreControllo = 2; x.logica = logica; }).SendMessage("popped");
		EngineHost.Run(0.1f);
		Assert.Equal(shown, Shown);
		Ttx.goAway();
		// Kept across the load so it reacts to the scene change. It shows its text only when the
		// key equals 2, whatever logica does above.
		Object.DontDestroyOnLoad(New<onLoadMessageSpecial>("olms", x => { x.msg = "l000604"; x.tokenControllo = "ms_tok"; x.valoreControllo = 2; }).gameObject);
		Application.LoadLevel("Orologiaio_01");
		EngineHost.Run(0.2f);
		Assert.Equal(val == 2, Shown && Ttx.testo.Text == "Tasks");
	}

	static minigameGenericButton Button(Action<minigameGenericButton> init) {
		return New<minigameGenericButton>("skipBtn", x => {
			// The arrays are parallel: key nome[i] gets field campo[i] set to valore[i], so
			// mg_a.value becomes 1 and mg_b.f becomes "x".
			x.token = "mg_tok"; x.tokenCheck = ""; x.nome = new[] { "mg_a", "mg_b" }; x.campo = new[] { "value", "f" }; x.valore = new[] { "1", "x" };
			// Placed at (2,1,0) so Tap can hit it; init then overrides the per-test fields.
			x.transform.position = new Vector3(2, 1, 0);
			init(x);
		}, Tappable);
	}

	[Fact] // A tap on the button reports the skip at once and writes its keys and its token after its delay.
	public void GenericButton() {
		Boot();
		minigameGenericButton b = Button(x => { x.setToken = true; x.ritardo = 1f; });
		EngineHost.Frame();
		Tap(b.transform.position);
		var sent = UnityAnalytics.Sent.Last();
		// The SkipMinis event is sent at the tap, while the renderer stays on and no key is
		// written yet.
		Assert.True(sent.name == "SkipMinis" && (int)sent.data["orologiaio"] == 1 && b.GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(0, K("mg_a"));
		EngineHost.Run(1.1f);
		// After the 1 s ritardo the keys and mg_tok are written, and with setToken the sprite is
		// hidden.
		Assert.True(K("mg_a") == 1 && UDEA.GameKeys.Value("mg_b", "f") == "x" && K("mg_tok") == 1 && !b.GetComponent<SpriteRenderer>().enabled);
	}

	[Theory] // A repeatable button writes again on the next tap; a non-repeatable one, one whose token is set, or one whose check key is off does not.
	[InlineData(true, false, 0, 2)]
	[InlineData(false, false, 0, 1)]
	[InlineData(true, true, 0, 1)]
	[InlineData(true, false, 1, 0)]
	public void Repeats(bool ripetibile, bool setToken, int check, int writes) {
		Boot();
		UDEA.GameKeys.Seti("mg_chk", check);
		minigameGenericButton b = Button(x => { x.ripetibile = ripetibile; x.setToken = setToken; x.tokenCheck = "mg_chk"; });
		EngineHost.Frame();
		int n = 0;
		// mg_a is reset before each tap so n counts only taps that wrote. With no ritardo, 0.5 s
		// per tap is enough. For example, repeatable with check 0 writes twice (2); check 1 blocks
		// both (0). The SkipMinis count matches, so the event goes out only with a write.
		for (int i = 0; i < 2; i++) { UDEA.GameKeys.Seti("mg_a", 0); Tap(b.transform.position); EngineHost.Run(0.5f); n += K("mg_a"); }
		Assert.Equal(writes, n);
		Assert.Equal(writes, UnityAnalytics.Sent.Count(s => s.name == "SkipMinis"));
	}

	[Fact] // Each token helper writes its keys only when its condition holds.
	public void TokenHelpers() {
		Boot();
		UDEA.GameKeys.Seti("req", 1);
		UDEA.GameKeys.Set("req2", "a");
		New<singleToken>("s", x => { x.chiave = "st"; x.campo = "value"; x.valore = "5"; });
		New<multiToken>("m", x => { x.nome = new[] { "mt1", "mt2" }; x.campo = new[] { "value", "f" }; x.valore = new[] { "1", "2" }; });
		foreach (string v in new[] { "1", "2" }) {
			// req is 1, so mc1 (needs "1") is written and mc2 is not.
			New<multiTokenConCheck>("mc", x => { x.requireChiave = "req"; x.requireCampo = "value"; x.requireValore = v; x.nome = new[] { "mc" + v }; x.campo = new[] { "value" }; x.valore = new[] { "1" }; });
			// dc1 needs req=1 and req2="a" and is written. dc2 needs req2="b" while req2 is "a",
			// so it is not.
			New<SingleTokenDoubleCheck>("dc", x => { x.require1Chiave = "req"; x.require1Campo = "value"; x.require1Valore = "1"; x.require2Chiave = "req2"; x.require2Campo = "value"; x.require2Valore = v == "1" ? "a" : "b"; x.chiave = "dc" + v; x.campo = "value"; x.valore = "1"; });
		}
		EngineHost.Frame();
		// Single and multi tokens write on start; the expected order follows the keys read.
		Assert.Equal(new[] { 5, 1, 2, 1, 0, 1, 0 }, new[] { K("st"), K("mt1"), K("mt2", "f"), K("mc1"), K("mc2"), K("dc1"), K("dc2") });
		simpleToken s = New<simpleToken>("sm", x => { x.chiave = "sk"; x.campo = "value"; x.valore = "1"; x.tokenCheck = "sk_done"; });
		// tokenSet writes sk and marks sk_done. After sk is reset, a second tokenSet writes
		// nothing because sk_done is already 1.
		s.SendMessage("tokenSet");
		Assert.True(K("sk") == 1 && K("sk_done") == 1);
		UDEA.GameKeys.Seti("sk", 0);
		s.SendMessage("tokenSet");
		Assert.Equal(0, K("sk"));
		bistepMultiToken bs = New<bistepMultiToken>("bs", x => { x.nomeA = new[] { "ba" }; x.campoA = new[] { "value" }; x.valoreA = new[] { "1" }; x.nomeB = new[] { "bb" }; x.campoB = new[] { "value" }; x.valoreB = new[] { "2" }; });
		// stepA writes only the A arrays; stepB then writes the B ones.
		bs.SendMessage("stepA");
		Assert.True(K("ba") == 1 && K("bb") == 0);
		bs.SendMessage("stepB");
		Assert.Equal(2, K("bb"));
		New<popupInSimpleToken>("pu", x => { x.chiave = "pk"; x.valore = "3"; }).SendMessage("popUpIn");
		Assert.Equal(3, K("pk"));
		UDEA.GameKeys.Seti("dk", 1);
		UDEA.GameKeys.Seti("dkc", 0, "ctl");
		// The page is gated on dk=1 and on the control field dkc.ctl still being 0, with a 0.5 s
		// delay.
		Action<string> diary = p => New<diaryByToken>("db", x => { x.chiave = "dk"; x.campo = "value"; x.valore = "1"; x.chiaveControllo = "dkc"; x.campoControllo = "ctl"; x.pagDiarioA = p; x.pagDiarioB = ""; x.delay = 0.5f; });
		diary("pag02");
		EngineHost.Run(0.3f);
		Assert.DoesNotContain("pag02", UDEA.GameKeys.Value("diaryelems"));
		EngineHost.Run(0.4f);
		// After 0.7 s the page is appended after a comma and the control field becomes 1. That is
		// why pag03, gated on the same control, is never added.
		Assert.True(UDEA.GameKeys.Value("diaryelems").EndsWith(",pag02") && K("dkc", "ctl") == 1);
		diary("pag03");
		EngineHost.Run(1f);
		Assert.DoesNotContain("pag03", UDEA.GameKeys.Value("diaryelems"));
		// With no vuotadest the scene stays on vuota. With one set, it is still vuota at 0.2 s and
		// reaches the destination within the next 0.3 s.
		Application.LoadLevel("vuota");
		EngineHost.Run(1f);
		Assert.Equal("vuota", Application.loadedLevelName);
		UDEA.GameKeys.Set("vuotadest", "Orologiaio_01");
		Application.LoadLevel("vuota");
		EngineHost.Run(0.2f);
		Assert.Equal("vuota", Application.loadedLevelName);
		Assert.True(RunUntil(() => Application.loadedLevelName == "Orologiaio_01", 0.3f));
	}

	[Fact] // In an open close-up a tap on the clupHelp sprite shows its help while its key holds; a tap beside it or on nothing, or once closed, shows nothing.
	public void ClupHelp() {
		Boot();
		Ttx.goAway();
		// The help shows only while ch_tok equals valoreToken (1). It sits at the same tappable
		// spot as the button helper.
		clupHelp h = New<clupHelp>("aiuto", x => { x.helpText = "l000200"; x.setupToken = "ch_tok"; x.valoreToken = 1; x.transform.position = new Vector3(2, 1, 0); }, Tappable);
		SpriteRenderer r = h.GetComponent<SpriteRenderer>();
		EngineHost.Frame();
		h.SendMessage("popUpIn");
		Tap(h.transform.position);
		// The close-up is open, but ch_tok is still 0, so the tap shows nothing.
		Assert.False(Shown);
		UDEA.GameKeys.Seti("ch_tok", 1);
		Tap(h.transform.position);
		Assert.True(Shown && Ttx.testo.Text == "Meet grandfather" && Ttx.sfondo.SpriteName == "helpback" && r.enabled);
		EngineHost.Run(0.2f);
		// The sprite hides 0.2 s after a successful tap.
		Assert.False(r.enabled);
		Ttx.goAway();
		TapNothing();
		Assert.False(Shown);
		// (-3,-1) lies off the sprite, so the tap hits nothing of this helper.
		Tap(new Vector3(-3, -1, 0));
		Assert.False(Shown);
		h.SendMessage("popUpOut");
		Tap(h.transform.position);
		Assert.False(Shown);
	}

	[Fact] // clupAutoCloseDelayed closes the open close-up after its delay; popAnimate plays on a pop; persistentMe shows its ring when persistent help is on.
	public void CloseUpHelpers() {
		Boot();
		UDEA.GameKeys.Seti("clupA", 1);
		UDEA.GameKeys.Set("clupA", Vector3.zero.ToString("f10"), "spos");
		UDEA.GameKeys.Set("clupA", Vector3.one.ToString("f10"), "epos");
		// A close-up ente whose key is 1, with spos and epos fields written as ten-decimal
		// vectors.
		ente e = New<ente>("clupA", x => { x.tipo = dt.tp.the_closeup; x.id = "clupA"; x.entSound = x.gameObject.AddComponent<AudioSource>(); }, typeof(SpriteRenderer));
		EngineHost.Build(() => { GameObject g = new GameObject("chiudi", typeof(clupAutoCloseDelayed)); g.transform.parent = e.transform; });
		EngineHost.Frame();
		sC.lastSelection = e;
		// Broadcast reaches the clupAutoCloseDelayed child. The key is still 1 at 0.9 s, drops to
		// 0 within the next second, and lastSelection is cleared.
		e.BroadcastMessage("popUpIn");
		EngineHost.Run(0.9f);
		Assert.Equal(1, K("clupA"));
		Assert.True(RunUntil(() => K("clupA") == 0, 1f));
		Assert.Null(sC.lastSelection);
		// popAnimate needs an Animation holding a clip named "pop".
		popAnimate pa = New<popAnimate>("pa", x => x.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "pop", length = 1f }, "pop"));
		EngineHost.Frame();
		pa.SendMessage("popped");
		Assert.True(pa.GetComponent<Animation>().isPlaying);
		// persistentHelp is set before creation; the ring particle system plays within 0.3 s.
		UDEA.GameKeys.Seti("persistentHelp", 1);
		persistentMe pm = New<persistentMe>("pers", x => x.renderLayerName = "Default");
		EngineHost.Run(0.3f);
		ParticleSystem ring = pm.GetComponentInChildren<ParticleSystem>();
		Assert.True(ring != null && ring.isPlaying);
	}

	[Theory] // glowReward flashes and sounds once when its key reaches the value while on screen; the hard-mode cover shows where skipping is off.
	[InlineData(0f, 0, true)]
	[InlineData(100f, 2, false)]
	public void GlowReward(float x0, int diff, bool fires) {
		Boot();
		UDEA.GameKeys.Seti("difficulty", diff);
		GameObject cover = new GameObject("tappo");
		glowReward g = New<glowReward>("glow", x => { x.campoAtteso = "gr_key"; x.valoreAtteso = 2; x.tappoHard = cover; x.audioDelay = 0.2f; x.transform.position = new Vector3(x0, 0, 0); x.GetComponent<AudioSource>().clip = AudioClip.Create("g", 44100, 1, 44100, false, false); }, typeof(SpriteRenderer), typeof(AudioSource));
		SpriteRenderer r = g.GetComponent<SpriteRenderer>();
		AudioSource a = g.GetComponent<AudioSource>();
		EngineHost.Frame();
		// Difficulty 2 activates the cover; lower ones leave it off.
		Assert.Equal(diff == 2, cover.activeSelf);
		UDEA.GameKeys.Seti("gr_key", 1);
		EngineHost.Run(0.3f);
		// Value 1 is below valoreAtteso 2, so nothing plays.
		Assert.False(a.isPlaying);
		UDEA.GameKeys.Seti("gr_key", 2);
		EngineHost.Run(0.3f);
		// At x=0 the glow is on screen and fires within 0.3 s. At x=100 it is off screen and does
		// not.
		Assert.Equal(fires, a.isPlaying && r.color.a > 0f);
		EngineHost.Run(1.2f);
		Assert.Equal(0f, r.color.a);
		a.Stop();
		UDEA.GameKeys.Seti("gr_key", 2);
		EngineHost.Run(0.5f);
		// Writing 2 again after the flash faded and the sound stopped does not fire a second time.
		Assert.True(!a.isPlaying && r.color.a == 0f);
	}

	[Fact] // The rendering helpers set sorting and particle sizes, hold pinching off, outlive loads, play and stop a sound once, report the zoom, carry the drag payload.
	public void RenderingHelpers() {
		Boot();
		SpriteRenderer ponte = New<ponteluminoso>("ponte", x => { x.sortingLayer = "luce"; x.sortingOrder = 7; }, typeof(SpriteRenderer)).renderer as SpriteRenderer;
		ParticleSystemRenderer fore = null;
		EngineHost.Build(() => { GameObject p = new GameObject("scintille", typeof(ParticleSystem), typeof(ParticleSystemRenderer)); p.transform.parent = ponte.transform; p.AddComponent<partFore>().layer = 2; fore = p.GetComponent<ParticleSystemRenderer>(); });
		partRender pr = New<partRender>("fumo", x => { x.layer = 3; x.layrName = "fx"; x.offset = 2f; GameObject k = new GameObject("k", typeof(ParticleSystem), typeof(ParticleSystemRenderer)); k.transform.parent = x.transform; });
		ParticleSystem ps = pr.GetComponentInChildren<ParticleSystem>();
		ps.Play();
		New<_debugMe>("dbg");
		EngineHost.Frame();
		// ponteluminoso sets its renderer to luce/7. The child partFore takes the same layer with
		// order 7 + its layer 2 = 9.
		Assert.Equal(("luce", 7, "luce", 9), (ponte.sortingLayerName, ponte.sortingOrder, fore.sortingLayerName, fore.sortingOrder));
		ParticleSystemRenderer pren = ps.GetComponent<ParticleSystemRenderer>();
		// partRender gives the child system layer fx, order 3 and startSize = scale factor ×
		// offset 2, and velocityScale follows startSize.
		Assert.True(pren.sortingLayerName == "fx" && pren.sortingOrder == 3 && ps.startSize == sC.currentSceneScaleFactor * 2f && pren.velocityScale == ps.startSize);
		ParticleSystem.Particle[] parts = new ParticleSystem.Particle[ps.maxParticles];
		Assert.True(ps.GetParticles(parts) > 0 && parts[0].size == ps.startSize);
		Assert.True(sC.currentSceneScaleFactor > 0f && SROptions.Current.fattore_zoom == sC.currentSceneScaleFactor);
		GameObject np = New<noPinchOnEnable>("np").gameObject;
		float zoom = sC.currentSceneScaleFactor;
		FingerGestures.PinchStart(new Vector2(512, 384), 1f);
		EngineHost.Run(1f);
		FingerGestures.PinchEnd(new Vector2(512, 384));
		// While noPinchOnEnable is active, sC.noPinch holds and a 1 s pinch leaves the scale
		// factor unchanged. Deactivating clears the flag.
		Assert.True(sC.noPinch && sC.currentSceneScaleFactor == zoom);
		np.SetActive(false);
		Assert.False(sC.noPinch);
		AudioSource snd = New<AudioSource>("suono", x => x.clip = AudioClip.Create("s", 44100, 1, 44100, false, false));
		GameObject sp = New<singlePlaySound>("play", x => x.suono = snd).gameObject;
		sp.AddComponent<singleStopSound>().suono = snd;
		sp.SendMessage("playSound");
		EngineHost.Run(0.5f);
		sp.SendMessage("playSound");
		// The second playSound 0.5 s later does not restart the clip: timeSamples has moved past
		// 0.
		Assert.True(snd.isPlaying && snd.timeSamples > 0);
		sp.SendMessage("stopSound");
		Assert.False(snd.isPlaying);
		dragTest from = New<dragTest>("da", x => x.Number = 7, typeof(dfButton)), to = New<dragTest>("a", null, typeof(dfPanel));
		dfDragEventArgs d = dfGUIManager.DoDragDrop(from.GetComponent<dfControl>(), to.GetComponent<dfControl>());
		// The payload 7 reaches a drop on a panel. A panel without dragTest cancels the drop.
		Assert.True(d.State == dfDragDropState.Dropped && (int)d.Data == 7);
		Assert.Equal(dfDragDropState.Cancelled, dfGUIManager.DoDragDrop(from.GetComponent<dfControl>(), New<dfPanel>("b")).State);
		GameObject keep = New<noDestrpy>("tieni").gameObject, drop = New<noDestrpy>("lascia", x => x.attivo = false).gameObject;
		Application.LoadLevel("Orologiaio_01");
		EngineHost.Frame();
		// noDestrpy with attivo on survives the load. With attivo false the object is destroyed
		// and compares equal to null.
		Assert.True(keep != null && drop == null);
	}
}
