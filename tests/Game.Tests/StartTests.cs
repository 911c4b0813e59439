using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The title, its options, Play, the loader's boot, save and resume, played through the host's scenes.
public class StartTests : GameTest {
	static mainTitle T { get { return Object.FindObjectOfType<mainTitle>(); } }
	static dfControl Ctl(string name) { return GameObject.Find(name).GetComponent<dfControl>(); }
	static void Click(params string[] names) {
		foreach (string n in names) { dfGUIManager.Click(Ctl(n)); EngineHost.Run(1.5f); }
	}
	static void Press(string name, int times) {
		for (int i = 0; i < times; i++) { dfGUIManager.Click(Ctl(name)); EngineHost.Frame(); }
	}
	string File_(string name) { return Path.Combine(SaveDir, name + ".dat"); }
	static string[] Slots() { return Object.FindObjectsOfType<slot>().Select(s => s.id).OrderBy(s => s).ToArray(); }
	static int Key_(string k, string f = "value") { return UDEA.GameKeys.Valuei(k, f); }

	// Starts at the title and waits for the menu the logos' intro ends with.
	static mainTitle Title() {
		Application.LoadLevel("title");
		Assert.True(RunUntil(() => T != null && !T.noclick && T.mainSceen.activeSelf, 20));
		EngineHost.Run(0.5f);
		return T;
	}

	// Title, Play, and on to the start scene (options done, intro seen).
	static void Play(string scene = "Due_Canti_01") {
		Title();
		Click("btnPlay");
		Assert.True(RunUntil(() => Application.loadedLevelName == scene, 20));
		EngineHost.Run(2);
	}

	T Pref<T>(string tag) { Saveme(); saveme.LoadFile("userprefsurvey", true); return saveme.GetData<T>(tag, 0); }

	[Fact] // The first run writes default prefs (encrypted), the logos start the intro, the menu's options open and close, quit quits.
	public void TitleFirstRun() {
		mainTitle t = Title();
		Assert.DoesNotContain("musicvolume", File.ReadAllText(File_("userprefsurvey")));
		Assert.Equal(new object[] { 0.5f, 1f, 1, 0, "English", false, false },
			new object[] { Pref<float>("musicvolume"), Pref<float>("sfxvolume"), Pref<int>("playtutorial"), Pref<int>("difficulty"), Pref<string>("language"), Pref<bool>("options"), Pref<bool>("introvista") });
		Assert.Equal(new Vector3(384, 320, 0), Ctl("logo1").RelativePosition);
		EngineHost.Run(3);
		Assert.True(t.musicM.hasBegun);
		Click("btnOptions");
		Assert.True(t.generalOptionsPanel.IsVisible);
		Assert.Equal("btnOptions_pressed", ((dfButton)Ctl("btnOptions")).BackgroundSprite);
		Click("btnCloseOptionsPanel");
		Assert.False(t.optionsPanel.IsVisible);
		Assert.Equal("btnOptions_normal", ((dfButton)Ctl("btnOptions")).BackgroundSprite);
		Click("btnQuit");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact] // Options changed and confirmed at the title are read back on the next start.
	public void OptionsAreKeptForTheNextStart() {
		mainTitle t = Title();
		Click("btnOptions", "audioOptBtn", "plusMusicBtn", "plusMusicBtn", "minusSfxBtn", "audioOptOkBtn", "sxLangBtn",
			"gameOptBtn", "hardModeBtn", "playTutNoBtn", "gameOptOkBtn", "btnCloseOptionsPanel");
		Assert.Equal(0.7f, t.musicM.getMusicVolume(), 3);
		Restart();
		t = Title();
		Assert.Equal(0.7f, t.musicBar.FillAmount, 3);
		Assert.Equal(0.9f, t.sfxBar.FillAmount, 3);
		Assert.Equal("Russian", t.langSprt.SpriteName);
		Assert.Equal("btn_hard_pressed", t.hardModeBtn.BackgroundSprite);
		Assert.Equal("btn_no_pressed", t.playTutNoBtn.BackgroundSprite);
		Assert.True(Pref<bool>("options"));
	}

	[Theory] // Volumes step by 0.1 within 0..1, also before the music begins; the music volume reaches the music.
	[InlineData("plusMusicBtn", 1f)]
	[InlineData("minusMusicBtn", 0f)]
	[InlineData("plusSfxBtn", 1f)]
	[InlineData("minusSfxBtn", 0f)]
	public void VolumesAreClamped(string button, float end) {
		mainTitle t = Title();
		Press("btnOptions", 1);
		Press("audioOptBtn", 1);
		Press(button, 12);
		Assert.Equal(end, (button.Contains("Music") ? t.musicBar : t.sfxBar).FillAmount, 4);
		EngineHost.Run(3);
		if (button.Contains("Music")) Assert.Equal(end, t.musicM.GetComponents<AudioSource>().Single(a => a.isPlaying).volume, 4);
		Click("audioOptOkBtn", "btnCloseOptionsPanel");
		Assert.Equal(end, Pref<float>(button.Contains("Music") ? "musicvolume" : "sfxvolume"), 4);
	}

	[Theory] // The language buttons wrap both ways; the flag follows and the choice is saved.
	[InlineData("sxLangBtn", 1, "Russian")]
	[InlineData("dxLangBtn", 5, "Russian")]
	[InlineData("dxLangBtn", 6, "English")]
	public void LanguageWraps(string button, int times, string lang) {
		mainTitle t = Title();
		Click("btnOptions");
		Press(button, times);
		Assert.Equal(lang, t.langSprt.SpriteName);
		Click("btnCloseOptionsPanel");
		Assert.Equal(lang, Pref<string>("language"));
	}

	[Fact] // Reset game asks first; yes deletes the save and shows the tutorial choice again, and the intro plays again.
	public void ResetGameDeletesTheSave() {
		Prefs();
		File.WriteAllText(File_("gamedatasurvey"), "x");
		mainTitle t = Title();
		Assert.False(t.choseTutPanel.IsVisible);
		Click("btnOptions", "resetGameBtn", "resetSureNoBtn");
		Assert.True(File.Exists(File_("gamedatasurvey")));
		Click("resetGameBtn", "resetSureYesBtn");
		Assert.False(File.Exists(File_("gamedatasurvey")));
		Assert.False(t.resetGameBtn.IsVisible);
		Assert.True(t.choseTutPanel.IsVisible);
		Click("btnCloseOptionsPanel");
		Assert.False(Pref<bool>("introvista"));
	}

	[Fact] // The first Play asks the game options, fades to black and goes to "testa" (intro seen saved); later Play goes to "loader".
	public void PlayFirstToTheIntroThenToTheLoader() {
		mainTitle t = Title();
		Click("btnPlay");
		Assert.True(t.gamePanel.IsVisible);
		Assert.False(t.btnCloseOptionsPanel.IsVisible);
		Click("gameOptOkBtn");
		Assert.True(RunUntil(() => Application.loadedLevelName == "testa", 5));
		Assert.Equal(1f, t.blackFade.EndValue);
		Assert.True(Pref<bool>("introvista") && Pref<bool>("options"));
		Restart();
		Title();
		dfGUIManager.Click(Ctl("btnPlay"));
		Assert.True(RunUntil(() => Application.loadedLevelName != "title", 5));
		Assert.Equal("loader", Application.loadedLevelName);
	}

	[Fact] // The credits scroll and close themselves, giving the menu back.
	public void CreditsCloseThemselves() {
		mainTitle t = Title();
		Click("btnCredits");
		Assert.True(t.creditsPanel.IsVisible && t.noclick);
		Assert.True(RunUntil(() => !t.optionsPanel.IsVisible, 15));
		EngineHost.Run(1);
		Assert.False(t.creditsPanel.IsVisible || t.noclick);
		Assert.Equal("btnCredits_normal", ((dfButton)Ctl("btnCredits")).BackgroundSprite);
	}

	[Fact] // The loader reads the prefs and the default tables, drops the headers, rebuilds the inventory and diary, resumes the music and loads the start scene.
	public void LoaderBootsTheStartScene() {
		Prefs(sfx: 0.6f, diff: 2);
		Play();
		Assert.DoesNotContain(new CML[] { UDEA.GameKeys, aK.Actions, CMB.Combiner, HelpManager.Hints }, c => c.ContainsANodeOfType("CML Header"));
		Assert.Equal(2, Key_("difficulty"));
		Assert.Equal(0.6f, UDEA.GameKeys.Valuef("audioSFXvolume", "value"), 4);
		Assert.Equal(new[] { "lanterna_accesa" }, Slots());
		Assert.Equal(1, Key_("inventory"));
		Assert.Equal(new[] { "blank", "pag01" }, (List<string>)typeof(gC).GetField("diaryList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gC.gControl));
		Assert.Equal("musica_1", sC.mM.GetComponents<AudioSource>().Single(a => a.isPlaying).clip.name);
		Assert.Equal("English", sC.sysLang);
	}

	[Theory] // The tutorial pref: off finishes the tutorial keys at boot, on keeps them.
	[InlineData(0, 1, 0)]
	[InlineData(1, 0, 1)]
	public void TutorialPrefAppliedToKeys(int tut, int done, int item) {
		Prefs(tut: tut);
		Play();
		Assert.Equal(new[] { tut, done, done, item }, new[] { Key_("playtutorial"), Key_("tutCompleto"), Key_("giornalecombinato_inserito"), Key_("giornaleparte1_item") });
	}

	[Fact] // With a saved game the loader takes its keys, actions and combinations instead of the defaults.
	public void LoaderResumesASave() {
		string state = File.ReadAllText(Path.Combine(Scenes.DefaultResources, "GameState.txt")).Replace("<CML Header>", "")
			.Replace("value=Due_Canti_01", "value=Biblioteca_01").Replace("<giornaleparte2>; type=item; value=0", "<giornaleparte2>; type=item; value=1");
		Prefs();
		Saveme();
		saveme.AddData<int>(1, "version");
		saveme.AddData<string>(state, "gamestate");
		saveme.AddData<string>("<action>; id=a009; sts=open; stp=; rqr=x=1; act=+ y 1", "actionlist");
		saveme.AddData<string>("<comb>; id=c009; rqr=a,b; dest=c; sts=complete", "combinerlist");
		saveme.SaveFile("gamedatasurvey", true);
		Play("Biblioteca_01");
		Assert.Equal(new[] { "giornaleparte2", "lanterna_accesa" }, Slots());
		Assert.Equal("a009", aK.Actions[0].String("id"));
		Assert.Equal("c009", CMB.Combiner[0].String("id"));
	}

	[Fact] // The menu's Save writes gamedatasurvey.dat (limbo items into the inventory); the next start resumes keys, actions, combinations and inventory.
	public void SaveAndResume() {
		Prefs();
		Play();
		UDEA.GameKeys.Seti("giornaleparte1_preso", 1);
		UDEA.GameKeys.Seti("giornaleparte2_preso", 1);
		UDEA.GameKeys.Seti("giornaleparte1", 1, "limbo");
		CMB.Combiner[0].Set("sts", "complete");
		Assert.Equal("complete", aK.Actions[0].String("sts"));
		Click("menuBtn", "saveBtn");
		Assert.Equal(new[] { "giornaleparte1", "lanterna_accesa" }, Slots());
		Assert.DoesNotContain("giornaleparte", File.ReadAllText(File_("gamedatasurvey")));
		Restart();
		Play();
		Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { Key_("giornaleparte2_preso"), Key_("giornaleparte2_grafica"), Key_("giornaleparte1"), Key_("giornaleparte1", "limbo") });
		Assert.Equal(new[] { "complete", "locked" }, aK.Actions.Select(a => a.String("sts")));
		Assert.Equal("complete", CMB.Combiner[0].String("sts"));
		Assert.Equal(new[] { "giornaleparte1", "lanterna_accesa" }, Slots());
	}

	[Fact] // Exit saves and quits.
	public void ExitSaves() {
		Prefs();
		Play();
		Click("menuBtn", "exitBtn");
		Assert.True(EngineHost.QuitRequested);
		Assert.True(File.Exists(File_("gamedatasurvey")));
	}
}
