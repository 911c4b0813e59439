// The loader scene: the main camera with the scene controller, the occluder, the loader and the game's GUI with its controller.
using UnityEngine;

public static partial class Scenes {
	static void Loader() {
		// The main camera (kept by sC): input recognizers, random hints, the listener; the occluder dims the scene.
		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener), typeof(TapRecognizer), typeof(DragRecognizer),
			typeof(PinchRecognizer), typeof(FingerUpDetector), typeof(FingerDownDetector), typeof(suggeRandom)) { tag = "MainCamera" };
		cam.transform.position = new Vector3(0, 0, -10);
		sC sc = cam.AddComponent<sC>();
		sc.DefaultLanguage = SystemLanguage.English;
		sc.cursori = new Texture2D[5];
		for(int i = 0; i < 5; i++) sc.cursori[i] = new Texture2D(32, 32) { name = "cursore" + i };
		GameObject occ = new GameObject("occluder") { tag = "occluder" };
		occ.transform.parent = cam.transform;
		occ.transform.localPosition = new Vector3(0, 0, 9);
		occ.AddComponent<SpriteRenderer>().sprite = Sprite.Create("occluder", 40f, 30f);
		new GameObject("loader", typeof(loader));

		// The GUI (kept by gC), with its controller and the action watcher.
		GameObject root = new GameObject("GUI", typeof(dfGUIManager));
		Transform gui = root.transform;
		gC gc = root.AddComponent<gC>();
		root.AddComponent<eC>();
		sc.guiMan = root.GetComponent<dfGUIManager>();
		gc.HONormal = Color.white;
		gc.HOSpecial = new Color(1f, 0.8f, 0.2f, 1f);
		// The inventory slot prefab: its panel, the slot and the icon.
		dfPanel sp = Ctl<dfPanel>("slot", null);
		sp.Size = new Vector2(60, 60);
		sp.gameObject.AddComponent<slot>();
		Ctl<dfSprite>("icona", sp.transform).Size = new Vector2(56, 56);
		EngineHost.MakePrefab(sp.gameObject);
		gc.slotBase = sp.transform;
		gc.standPart = Fx<standOutP>("standOutP");
		gc.standPart2 = Fx<standOutP>("standOutP2");
		gc.pTravel = Fx<partTravel>("partTravel");
		// The combiner bar and its four places.
		gc.panBack = Ctl<dfPanel>("panBack", gui);
		gc.panBack.RelativePosition = new Vector3(300, 768, 0);
		gc.cmbScrl = Ctl<dfScrollPanel>("cmbScrl", gc.panBack.transform);
		gc.combBase = gc.cmbScrl.transform;
		for(int i = 0; i < 4; i++) {
			dfPanel cp = Ctl<dfPanel>("comb" + i, gc.combBase);
			cp.RelativePosition = new Vector3(i * 62, 0, 0);
			cp.gameObject.AddComponent<slotComb>();
		}
		gc.ttx = Ctl<dfPanel>("ttx", gui).gameObject.AddComponent<textMe>();
		Wire(gc.ttx, gc.ttx.transform);
		dfLabel dl = Ctl<dfLabel>("dlg", gui);
		Tw(dl.gameObject.AddComponent<dfTweenFloat>(), dl, "Opacity");
		gc.dlg = dl.gameObject.AddComponent<dialogueMe>();
		gc.maskCongiuObj = Overlay("maskCongiuObj", gui);
		gc.braccioPlayer = Overlay("braccioPlayer", gui);
		gc.tutGruppo01 = Labels("tutGruppo01", 2, gui);
		gc.tutGruppo02 = Labels("tutGruppo02", 1, gui);
		gc.tutGruppo03 = Labels("tutGruppo03", 1, gui);
		gc.tutGruppo04 = Labels("tutGruppo04", 1, gui);
		gc.tutDiario = Labels("tutDiario", 1, gui);
		Wire(gc, gui,
			"panCentro: invbtn scrlSx scrlDx invScrl",
			"panBack: cmbbtn cmbactbtn",
			"menuPanel: resumeBtn saveBtn exitBtn exitNoSave optionsBtn panOptions",
			"panOptions: musicPlusBtn musicMinusBtn sfxPlusBtn sfxMinusBtn optionsOkBtn musicVolValue sfxVolValue",
			"panDiary: diaryBody diaryPagA diaryPagB diaryNext diaryPrev diaryBtn2",
			"hPanel: hScrl",
			"taskList: taskListTitle taskListElenco",
			"backTaskNotif: taskNotifTitle cupTexture",
			"panTutorial: skipYesBtn skipNoBtn",
			"panWindowed: lblWindowed btnWindowed");
		gc.clockBtn.name = "clock_btn";
		gc.backBtn.name = "back_btn";
		gc.panCentro.RelativePosition = new Vector3(212, 700, 0);
		for(int i = 0; i < 8; i++) Ctl<dfLabel>("hoLabel" + i, gc.hScrl.transform).ZOrder = i;
		// What each tween drives; the values the code does not set are the panels' closed and open places.
		Tw(gc.invIn, gc.panCentro, "Position", new Vector3(212, -700, 0), new Vector3(212, -620, 0), 0.3f);
		Tw(gc.cmbIn, gc.panBack, "RelativePosition", new Vector3(300, 768, 0), new Vector3(300, 620, 0), 0.3f);
		Tw(gc.clockBtnIn, gc.clockBtn, "RelativePosition", new Vector3(462, 334, 0), new Vector3(950, 10, 0), 1f);
		Tw(gc.clockBtnInSize, gc.clockBtn, "Size", new Vector2(200, 200), new Vector2(64, 64), 1f);
		Tw(gc.combSize, gc.cmbScrl, "Size", new Vector2(62, 62), new Vector2(62, 62), 0.25f);
		Tw(gc.black, gc.bigBlack, "Opacity", 1f, 0f, 0.25f);
		Tw(gc.menuIn, gc.menuPanel, "Opacity", 0f, 1f, 0.3f);
		Tw(gc.diaryTwn, gc.panDiary, "Opacity", 0f, 1f, 1f);
		Tw(gc.helpCooldown, Ctl<dfSprite>("helpCoolFill", gc.helpBtn.transform), "FillAmount", 0f, 1f, 1f);
		Tw(gc.skipBtnTwn, gc.skipBtn, "Opacity");
		Tw(gc.crackFade, gc.crackSprite, "Opacity");
		Tw(gc.taskNotifyTween, gc.taskNotifyTxt, "Opacity", 1f, 0f, 5f);
		Tw(gc.taskListTween, gc.taskListTitle.Parent, "RelativePosition", new Vector3(-300, 100, 0), new Vector3(10, 100, 0), 0.5f);
		Anim(gc.diaryIn, gc.panDiary, "BackgroundSprite", "diario_0");
		Anim(gc.penIn, gc.pennaIn, "SpriteName", "penna_in_0");
		Anim(gc.penOut, gc.pennaIn, "SpriteName", "penna_out_0");
		sc.guiPanel = gc.panCentro;
		Wire(sc, cam.transform);
	}

	// A prefab with particles and the script that moves them.
	static T Fx<T>(string name) where T : Component {
		GameObject g = new GameObject(name, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
		T t = g.AddComponent<T>();
		EngineHost.MakePrefab(g);
		return t;
	}

	// A full-screen picture that fades in and out (its own tween).
	static GameObject Overlay(string name, Transform gui) {
		dfTextureSprite s = Ctl<dfTextureSprite>(name, gui);
		Tw(s.gameObject.AddComponent<dfTweenFloat>(), s, "Opacity");
		return s.gameObject;
	}

	// Tutorial labels, off until their step.
	static autoLabel[] Labels(string name, int n, Transform gui) {
		autoLabel[] a = new autoLabel[n];
		for(int i = 0; i < n; i++) {
			a[i] = Ctl<dfLabel>(name + "_" + i, gui).gameObject.AddComponent<autoLabel>();
			a[i].gameObject.SetActive(false);
		}
		return a;
	}

	static void Anim(dfSpriteAnimation a, Component target, string member, string frame) {
		a.Target = new DrivenMember(target, member);
		for(int i = 0; i < 4; i++) a.Frames.Add(frame + i);
		a.Length = 0.5f;
	}
}
