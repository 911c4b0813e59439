using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using Xunit;

// The in-game menu and options, the tutorial and its skip, the HUD effects, the analytics events.
public class MenuTests : GameTest {
	static gC G { get { return gC.gControl; } }
	static int K(string k, string f = "value") { return UDEA.GameKeys.Valuei(k, f); }
	string Dat(string n) { return Path.Combine(SaveDir, n + ".dat"); }

	// Player prefs as the title writes them, then the title and the loader's boot into the start scene.
	void Enter(int diff = 1, int tut = 1, float music = 0.5f, float sfx = 1f) {
		Prefs(music, sfx, tut, diff);
		Application.LoadLevel("title");
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<mainTitle>() is mainTitle t && !t.noclick && t.mainSceen.activeSelf, 20));
		EngineHost.Run(0.5f);
		dfGUIManager.Click(GameObject.Find("btnPlay").GetComponent<dfControl>());
		Assert.True(RunUntil(() => Application.loadedLevelName == "Due_Canti_01" && sC.started, 20));
		EngineHost.Run(1);
	}
	static void Click(dfControl c, float wait = 0.5f) { dfGUIManager.Click(c); EngineHost.Run(wait); }
	static void Go(string scene) { Application.LoadLevel(scene); Assert.True(RunUntil(() => Application.loadedLevelName == scene, 5)); }
	// An object of the live scene on its plane, with its sprite and collider.
	static T Thing<T>(string name) where T : Component {
		T t = null;
		EngineHost.Build(() => {
			GameObject g = new GameObject(name, typeof(SpriteRenderer), typeof(BoxCollider2D));
			g.transform.parent = GameObject.Find("plane").transform;
			g.transform.localPosition = new Vector3(2, 1, 0);
			g.GetComponent<SpriteRenderer>().sprite = Sprite.Create(name, 1f, 1f);
			t = g.AddComponent<T>();
		});
		return t;
	}

	[Fact] // The menu opens and locks input; options step music and SFX (with the scene's sourceAudio), OK writes the prefs; Save writes the game; Resume closes it.
	public void MenuOptionsSaveResume() {
		Enter();
		AudioSource fx = null;
		EngineHost.Build(() => fx = new GameObject("fx", typeof(AudioSource), typeof(sourceAudio)).GetComponent<AudioSource>());
		Click(G.menuBtn);
		Assert.True(G.menuPanel.gameObject.activeSelf && G.menuPanel.Opacity == 1f && sC.noInput && sC.gameRunning);
		Click(G.optionsBtn);
		Assert.True(G.panOptions.IsVisible);
		Assert.Equal("0.50 1.00", G.musicVolValue.Text + " " + G.sfxVolValue.Text);
		Click(G.musicMinusBtn); Click(G.sfxMinusBtn);
		Assert.Equal("0.40 0.90", G.musicVolValue.Text + " " + G.sfxVolValue.Text);
		Assert.Equal(0.4f, sC.mM.getMusicVolume(), 3);
		Assert.Equal(0.9f, fx.volume, 3);
		Click(G.optionsOkBtn);
		Assert.False(G.panOptions.IsVisible);
		saveme.ClearAll(); saveme.LoadFile("userprefsurvey", true);
		Assert.Equal(0.4f, saveme.GetData<float>("musicvolume", 0), 3);
		Assert.Equal(0.9f, saveme.GetData<float>("sfxvolume", 0), 3);
		Click(G.saveBtn);
		Assert.True(File.Exists(Dat("gamedatasurvey")) && G.resumeBtn.IsEnabled);
		Click(G.resumeBtn);
		Assert.False(G.menuPanel.gameObject.activeSelf || sC.noInput || sC.gameRunning);
	}

	[Theory] // Exit saves and quits; Exit without saving quits and writes nothing.
	[InlineData(true)]
	[InlineData(false)]
	public void Exit(bool save) {
		Enter();
		Click(G.menuBtn);
		Click(save ? G.exitBtn : G.exitNoSave);
		Assert.True(EngineHost.QuitRequested);
		Assert.Equal(save, File.Exists(Dat("gamedatasurvey")));
	}

	[Theory] // Each volume moves by 0.1 and stays within 0..1.
	[InlineData(true, 0.95f, true, 1f)]
	[InlineData(true, 0.05f, false, 0f)]
	[InlineData(false, 0.95f, true, 1f)]
	[InlineData(false, 0.05f, false, 0f)]
	public void VolumeClamps(bool music, float start, bool plus, float end) {
		Enter(music: music ? start : 0.5f, sfx: music ? 1f : start);
		Click(G.menuBtn); Click(G.optionsBtn);
		Click(music ? (plus ? G.musicPlusBtn : G.musicMinusBtn) : (plus ? G.sfxPlusBtn : G.sfxMinusBtn));
		Assert.Equal(end, music ? sC.mM.getMusicVolume() : UDEA.GameKeys.Valuef("audioSFXvolume", "value"), 3);
	}

	[Fact] // Labels follow tutStep0 and tutStep2; skip asks, yes finishes the tutorial keys, removes its items and hides the skip button.
	public void TutorialLabelsAndSkip() {
		Enter();
		Assert.All(G.tutGruppo01, l => Assert.True(l.gameObject.activeSelf));
		Assert.False(G.tutGruppo02[0].gameObject.activeSelf);
		UDEA.GameKeys.Seti("tutStep0", 0); UDEA.GameKeys.Seti("tutStep2", 1);
		EngineHost.Run(1.5f);
		Assert.All(G.tutGruppo01, l => Assert.False(l.gameObject.activeSelf));
		Assert.True(G.tutGruppo02[0].gameObject.activeSelf && G.tutGruppo02[0].GetComponent<dfControl>().Opacity == 1f);
		G.itemTake(null, Vector2.zero, Vector3.zero, "giornaleparte1");
		EngineHost.Run(1);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<slot>(), s => s.id == "giornaleparte1");
		Assert.True(G.skipTutBtn.gameObject.activeSelf);
		Click(G.skipTutBtn);
		Assert.True(G.panTutorial.gameObject.activeSelf && sC.noInput);
		Click(G.skipYesBtn);
		Assert.False(G.panTutorial.gameObject.activeSelf || sC.noInput || G.skipTutBtn.gameObject.activeSelf || G.tutGruppo02[0].gameObject.activeSelf);
		string[] keys = { "tutCompleto", "tutSkipped", "playtutorial", "tutStep2", "giornaleparte1", "giornalecombinato_inserito", "puntina4_inserita", "task_incontranonno" };
		Assert.Equal(new[] { 1, 1, 0, 0, 0, 1, 1, 1 }, keys.Select(k => K(k)));
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<slot>(), s => s.id == "giornaleparte1");
	}

	[Fact] // No closes the question and changes no tutorial key.
	public void SkipNo() {
		Enter();
		Click(G.skipTutBtn); Click(G.skipNoBtn);
		Assert.False(G.panTutorial.gameObject.activeSelf || sC.noInput);
		Assert.True(G.skipTutBtn.gameObject.activeSelf);
		Assert.Equal(new[] { 0, 0, 1 }, new[] { "tutSkipped", "tutCompleto", "tutStep0" }.Select(k => K(k)));
	}

	[Theory] // Step 0's labels show at once when help has no cooldown at the difficulty, else they fade in.
	[InlineData(1, false)]
	[InlineData(2, true)]
	public void Step0LabelsInstantWithoutHelp(int diff, bool insta) {
		Enter(diff);
		UDEA.GameKeys.Seti("tutStep0", 0); UDEA.GameKeys.Seti("tutStep0", 1);
		Assert.Equal(insta, G.tutGruppo01[0].GetComponent<dfControl>().Opacity == 1f);
	}

	[Theory] // Steps 5 and 6 show their labels on entering their scenes (step 6 only with the clock); clearing the step hides them.
	[InlineData("tutStep5", "Antiquario_01", 0, true)]
	[InlineData("tutStep5", "Biblioteca_01", 0, false)]
	[InlineData("tutStep6", "Sagrato_giorno_02", 1, true)]
	[InlineData("tutStep6", "Sagrato_giorno_02", 0, false)]
	public void StepLabelsOnTheirScenes(string step, string scene, int clock, bool on) {
		Enter();
		UDEA.GameKeys.Seti(step, 1); UDEA.GameKeys.Seti("orologio_completo", clock);
		Go(scene);
		GameObject l = (step == "tutStep5" ? G.tutGruppo03 : G.tutGruppo04)[0].gameObject;
		Assert.Equal(on, l.activeSelf);
		UDEA.GameKeys.Seti(step, 0);
		Assert.False(l.activeSelf);
	}

	[Fact] // The third tap on an antiTap (taps on nothing aside) cracks the screen and locks input for its time; the skip button fades in and raises skipEvent; the arm fades in.
	public void HudEffects() {
		Enter();
		antiTap a = Thing<antiTap>("vetro");
		a.durataPenale = 2;
		EngineHost.Frame();
		TapNothing();
		Tap(a); Tap(a);
		TapNothing();
		Assert.False(sC.noInput);
		Tap(a);
		Assert.True(sC.noInput && G.crackSprite.IsVisible);
		EngineHost.Run(1.8f);
		Assert.True(sC.noInput);
		EngineHost.Run(0.4f);
		Assert.False(sC.noInput || G.crackSprite.IsVisible);
		int skips = 0;
		G.skipEvent += (s, e) => skips++;
		G.skipButtonStatus(true);
		EngineHost.Run(1);
		Assert.True(G.skipBtn.IsEnabled && G.skipBtn.Opacity == 1f);
		Click(G.skipBtn);
		Assert.Equal(1, skips);
		G.skipButtonStatus(false);
		EngineHost.Run(1);
		Assert.False(G.skipBtn.IsVisible || G.skipBtn.IsEnabled);
		G.turnBraccioPlayerOn();
		EngineHost.Run(1);
		Assert.True(G.braccioPlayer.activeSelf && G.braccioPlayer.GetComponent<dfTextureSprite>().Opacity == 1f);
	}

	[Theory] // Difficulty 0 (antitap -1) turns the check off; a key change between taps starts the count again.
	[InlineData(1, false, true)]
	[InlineData(0, false, false)]
	[InlineData(1, true, false)]
	public void AntiTapCount(int diff, bool keyBetween, bool cracks) {
		Enter(diff);
		antiTap a = Thing<antiTap>("vetro");
		EngineHost.Frame();
		Tap(a); Tap(a);
		if (keyBetween) UDEA.GameKeys.Seti("diaryfirsttime", 1);
		Tap(a);
		Assert.Equal(cracks, sC.noInput);
	}

	[Theory] // Windowed mode at 800x600 or below goes back to full screen with a notice that locks input until its button.
	[InlineData(800, 600, true)]
	[InlineData(800, 768, false)]
	[InlineData(1024, 600, false)]
	public void WindowedNotice(int w, int h, bool notice) {
		Enter();
		Screen.currentResolution = new Resolution { width = w, height = h, refreshRate = 60 };
		Screen.fullScreen = false;
		EngineHost.Frame();
		Assert.Equal(notice, Screen.fullScreen);
		Assert.Equal(notice, G.panWindowed.gameObject.activeSelf && sC.noInput);
		if (!notice) return;
		Click(G.btnWindowed);
		Assert.False(G.panWindowed.gameObject.activeSelf || sC.noInput);
	}

	[Fact] // The mask only on its two scenes: at once on entering with its token, fading in when the token is set there, fading out after leaving.
	public void ConspiratorMask() {
		Enter();
		G.scenaPreMaskCongiurato = "Antiquario_01"; G.scenaMaskCongiurato = "Orologiaio_01"; G.tokenMascheraAttiva = "maschera";
		GameObject m = G.maskCongiuObj;
		dfTextureSprite ms = m.GetComponent<dfTextureSprite>();
		UDEA.GameKeys.Seti("maschera", 1);
		EngineHost.Run(1);
		Assert.False(m.activeSelf);
		Go("Antiquario_01");
		Assert.True(m.activeSelf && ms.Opacity == 1f);
		Go("Orologiaio_01");
		EngineHost.Run(1);
		Assert.True(m.activeSelf && ms.Opacity == 1f);
		Go("Biblioteca_01");
		EngineHost.Run(1);
		Assert.False(m.activeSelf);
		UDEA.GameKeys.Seti("maschera", 0);
		Go("Orologiaio_01");
		Assert.False(m.activeSelf);
		UDEA.GameKeys.Seti("maschera", 1);
		Assert.True(m.activeSelf && ms.Opacity < 1f);
		EngineHost.Run(1);
		Assert.Equal(1f, ms.Opacity);
	}

	[Fact] // StartSDK, then SurveyEnd, TutorialSkipped and SkipMinis reach the analytics stand-in with their data.
	public void AnalyticsEvents() {
		Enter();
		EngineHost.Build(() => new GameObject("analytics", typeof(UnityAnalyticsIntegration), typeof(UnityAnalitycsEvent)));
		EngineHost.Frame();
		Assert.Equal("YOUR_UNITY_ANALYTICS_APP_ID", UnityAnalytics.AppId);
		Click(G.skipTutBtn); Click(G.skipYesBtn);
		minigameGenericButton b = Thing<minigameGenericButton>("salta");
		b.token = "salto"; b.tokenCheck = ""; b.nome = b.campo = b.valore = new string[0];
		EngineHost.Frame();
		Tap(b);
		Assert.Equal(new[] { "GameActions SurveyEnd=1", "GameActions TutorialSkipped=1", "SkipMinis orologiaio=1" },
			UnityAnalytics.Sent.Select(e => e.name + " " + string.Join(",", e.data.Select(d => d.Key + "=" + d.Value))));
	}
}
