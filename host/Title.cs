// The title scene: the title controller with its menu, options and credits panels, the logos, the intro and the music manager.
using UnityEngine;

public static partial class Scenes {
	static void Title() {
		new GameObject("Main Camera", typeof(Camera), typeof(AudioListener)).tag = "MainCamera";
		// The music manager: two music channels and the comment channel (last), with its playlist.
		GameObject mm = new GameObject("managerMusica");
		for(int i = 0; i < 3; i++) mm.AddComponent<AudioSource>().loop = i < 2;
		musicManager mus = mm.AddComponent<musicManager>();
		mus.firstStart = 0;
		mus.clips = new musicManager.brani[3];
		for(int i = 0; i < 3; i++) mus.clips[i] = new musicManager.brani { clip = Clip("musica_" + i, 8f), bpm = 120, misura = 4, percVolume = 1f };

		Transform gui = new GameObject("GUI", typeof(dfGUIManager)).transform;
		mainTitle mt = new GameObject("mainTitle").AddComponent<mainTitle>();
		mt.musicM = mus;
		mt.numeroElementi = 2;
		// The intro: the uneasy music, then the menu appears at its end (it is skipped with skipLogos).
		AnimationClip intro = new AnimationClip { name = "intro", length = 5f };
		intro.AddEvent(new AnimationEvent { time = 0f, functionName = "playInquietant" });
		intro.AddEvent(new AnimationEvent { time = 5f, functionName = "appearMain" });
		mt.gameObject.AddComponent<Animation>().AddClip(intro, "intro");
		for(int i = 1; i <= mt.numeroElementi; i++) {
			dfSprite logo = Ctl<dfSprite>("logo" + i, gui);
			logo.Width = 256;
			logo.Height = 128;
			logo.gameObject.AddComponent<centerMeOnTitle>();
		}
		dfSprite black = Ctl<dfSprite>("black", gui);
		// The menu (shown when the intro ends): play, quit, options, credits.
		mt.mainSceen = new GameObject("mainSceen");
		mt.mainSceen.transform.parent = gui;
		string[] menu = { "btnPlay", "btnQuit", "btnOptions", "btnCredits" };
		for(int i = 0; i < menu.Length; i++) {
			dfButton b = Ctl<dfButton>(menu[i], mt.mainSceen.transform);
			b.BackgroundSprite = menu[i] + "_normal";
			b.RelativePosition = new Vector3(412, 300 + i * 70, 0);
			b.Size = new Vector2(200, 60);
			genericTitleButton g = b.gameObject.AddComponent<genericTitleButton>();
			g.id = i;
			g.spritePremuto = menu[i] + "_pressed";
		}
		Wire(mt, gui,
			"optionsPanel: btnCloseOptionsPanel generalOptionsPanel audioPanel gamePanel resetGameSurePanel creditsPanel",
			"generalOptionsPanel: audioOptBtn gameOptBtn sxLangBtn dxLangBtn langSprt resetGameBtn resetPlaceHolder",
			"audioPanel: minusMusicBtn plusMusicBtn minusSfxBtn plusSfxBtn musicBar sfxBar audioOptOkBtn",
			"gamePanel: easyModeBtn normalModeBtn hardModeBtn choseTutPanel gameOptOkBtn",
			"choseTutPanel: playTutYesBtn playTutNoBtn",
			"resetGameSurePanel: resetSureYesBtn resetSureNoBtn",
			"noticePanel: okNoticeBtn");
		mt.mainSceen.SetActive(false);
		Tw(mt.blackFade, black, "Opacity");
		Tw(mt.optionsPanelFade, mt.optionsPanel, "Opacity");
		Tw(mt.generalOptPanelFade, mt.generalOptionsPanel, "Opacity");
		Tw(mt.audioOptPanelFade, mt.audioPanel, "Opacity");
		Tw(mt.gameOptPanelFade, mt.gamePanel, "Opacity");
		Tw(mt.tutSurePanelFade, mt.resetGameSurePanel, "Opacity");
		Tw(mt.creditsPanelFade, mt.creditsPanel, "Opacity");
		Tw(mt.creditsScrollTween, mt.creditsPanel, "RelativePosition", new Vector3(0, 768, 0), new Vector3(0, -1200, 0), 12f);
	}
}
