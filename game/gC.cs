/*
 * Runs the game's persistent on-screen interface: inventory and combiner panels, the hotspot
 * checklist, diary, task list and task notification, pause menu, options, tutorial labels, the
 * help button and scene transitions. Almost all shared state lives in UDEA.GameKeys nodes. The
 * controller reads those nodes to set up each scene and writes them back on saves, item pickups
 * and clicks. Key changes arrive through CMLGameKeys.OnKeyEvent, and OnKeyEventHappened turns them
 * into input locks, back-button state, task entries and mask fades. A scene change goes load or
 * finalLoad, then the black fade to opaque, then OnEndFade loads the level. After that,
 * OnLevelWasLoaded rebuilds the panels and polls goScena until the scene reports started, then
 * fades back in. Start must run before any event or click arrives, because it fills hList and
 * combSlots and hooks every handler; OnDestroy unhooks the same set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.Cloud.Analytics;

/// <summary>
/// One instance lives across scene loads. Its public static fields let other components read
/// interface state without holding a reference.
/// </summary>
public class gC : MonoBehaviour
{
	// variabili per tutorial e stato gioco
	public static bool started = false;
	/// <summary>
	/// Set to true by most button and panel handlers; diaryEnded and the diary notification flow
	/// set it back to false.
	/// </summary>
	public static bool guiOps = false;
	public static bool cmbpaneOp = false;
	/// <summary>
	/// True while the diary panel is faded in; diaryFade clears it once the panel reaches zero
	/// opacity.
	/// </summary>
	public static bool overlayOps = false;
	public static bool surveyBigFish = false;
	/// <summary>
	/// Filled in Start from combBase's children. Each slot's idx and ZOrder equal its array index.
	/// OnDestroy sets this to null.
	/// </summary>
	public static slotComb[] combSlots;
	/// <summary>
	/// Copies of standPart and standPart2 made in Start, so other code can reach them statically;
	/// OnDestroy calls eliminaTutto on both.
	/// </summary>
	public static standOutP partHere;
	public static standOutP partHere2;
	/// <summary>
	/// Opened by OnApplicationQuit only when surveyBigFish is true.
	/// </summary>
	public static string bigFishlink;

	// oggetti nella schermata
	public dfButton invbtn;
	public dfButton cmbbtn;

	public dfButton scrlSx;
	public dfButton scrlDx;

	public dfButton backBtn;
	public dfButton clockBtn;
	public dfButton menuBtn;
	public dfButton helpBtn;
	public dfButton diaryBtn;
	public dfButton diaryBtn2;
	public dfButton exitBtn;
	public dfButton resumeBtn;
	public dfButton cmbactbtn;
	public dfButton diaryNext;
	public dfButton diaryPrev;
	public dfButton mapBtn;
	public dfButton skipBtn;
	public dfButton saveBtn;
	public dfButton optionsBtn;
    public dfButton musicPlusBtn;
    public dfButton musicMinusBtn;
    public dfButton sfxPlusBtn;
    public dfButton sfxMinusBtn;
    public dfButton optionsOkBtn;
	public dfButton exitNoSave;
	public dfButton skipTutBtn;
	public dfButton skipYesBtn;
	public dfButton skipNoBtn;
	public dfButton btnWindowed;

	public dfLabel musicVolValue;
	public dfLabel sfxVolValue;
	public dfLabel taskListTitle;
	public dfLabel taskNotifTitle;
	public dfLabel taskNotifyTxt;
	public dfLabel taskListElenco;
	public dfLabel lblWindowed;

	public dfScrollPanel invScrl;
	public dfScrollPanel hScrl;
	public dfScrollPanel cmbScrl;

	public dfPanel panCentro;
	public dfPanel panBack;
	public dfPanel panDiary;
	public dfPanel panOptions;
	public dfPanel panTutorial;
	public dfPanel panWindowed;

	public dfSprite statu;
	public dfSprite hPanel;

	public dfTweenVector3 invIn;
	public dfTweenVector3 cmbIn;
	public dfTweenVector3 clockBtnIn;

	public dfTweenFloat black;
	public dfTweenFloat menuIn;
	public dfTweenFloat diaryTwn;
	public dfTweenFloat helpCooldown;
	public dfTweenFloat skipBtnTwn;
	public dfTweenFloat crackFade;

	public dfSprite pennaIn;
	public dfSprite crackSprite;
	public dfSprite backTaskNotif;

	public dfSprite bigBlack;

	public dfSpriteAnimation diaryIn;
	public dfSpriteAnimation penIn;
	public dfSpriteAnimation penOut;

	public dfTweenVector2 clockBtnInSize;
	public dfTweenVector2 combSize;

	public dfTextureSprite menuPanel;
	public dfTextureSprite diaryBody;
	public dfTextureSprite diaryPagA;
	public dfTextureSprite diaryPagB;

	public dfTweenFloat taskNotifyTween; 
	public dfTweenVector3 taskListTween;

	public AudioSource sStep;
	public AudioSource bell;
	public AudioSource diaryOpen;
	public AudioSource diaryPageTurn;
	public AudioSource diaryNewNote;
	public AudioSource combDoneSound;
	public AudioSource combDropSound;
	public AudioSource buttonSound;
	public AudioSource appearSound;
	public AudioSource disappearSound;
	public AudioSource invSound;
	public AudioSource helpCoolSound;
	public AudioSource helpCoolComplete;
	public AudioSource clockSound;
	public AudioSource crackSound;
	public AudioSource taskInSound;
	public AudioSource taskOutSound;
	
	public Transform slotBase;
	public Transform combBase;
	public standOutP standPart;
	public standOutP standPart2;

	public partTravel pTravel = null;
	public ParticleSystem spark;
	public ParticleSystem cmbGlow;
	public ParticleSystem ring;
	public ParticleSystem sparkhelp;
	public ParticleSystem sparkTask;

	public Texture2D dPagA;
	public Texture2D dPagB;
	/// <summary>
	/// Sets the width, in pixels, of each diary page.
	/// </summary>
	public float diaryPageLarg = 250;
	/// <summary>
	/// Delay in seconds before the mask fades out after the player leaves the two mask scenes.
	/// </summary>
	public float ritardoMask = 0.25f;

	public textMe ttx;
	public dialogueMe dlg;
	
	public GameObject maskCongiuObj;
	public GameObject braccioPlayer;
	public dfTextureSprite cupTexture;

	public string scenaPreMaskCongiurato;
	public string scenaMaskCongiurato;
	public string tokenMascheraAttiva;
	public Color HONormal;
	public Color HOSpecial;

	public autoLabel[] tutGruppo01;
	public autoLabel[] tutGruppo02;
	public autoLabel[] tutGruppo03;
	public autoLabel[] tutGruppo04;
	public autoLabel[] tutDiario;

	private Vector3 tempPos;
	private Vector3 tempPos2;
	/// <summary>
	/// Toggled only by invGo and seeded in Start from the "invpanel" key, so it tracks which way
	/// the next invIn tween will move.
	/// </summary>
	private bool invOpen = false;
	/// <summary>
	/// Toggled only by cmbGo and seeded in Start from the "combpanel" key.
	/// </summary>
	private bool cmbOpen = false;
	private bool isInvBtn = false;
	private bool menuOpen = false;
	private bool maskCongiuOn = false;
	/// <summary>
	/// Set by showTaskEvent: true for a task added, false for one removed. It picks the
	/// notification's title, sound, sparkle and cup image.
	/// </summary>
	private bool taskNotMode = false;
	private bool taskListOpen = false;
	/// <summary>
	/// Keeps "task_incontranonno" from being added more than once; OnSkipTutorialYesBtn also reads
	/// it to decide whether to show a text.
	/// </summary>
	private bool firstTask = false;
	/// <summary>
	/// Set to the destination by load and finalLoad before the fade, so OnEndFade can tell a
	/// pending scene change apart from a finished fade-in.
	/// </summary>
	private string level;
	private string tempid;
	private string taskNotTxt;
	private sC tempSC;
	private Transform invBase;
	private Transform tempSlot;
	private List<cmlData> temphinv = new List<cmlData>();
	private List<cmlData> tempCML = new List<cmlData>();
	private slot tempSlotD;
	private slot lanterna;
	private slot  zoomedSlot;
	private int maxCombSiz = 4;
	/// <summary>
	/// Hotspot checklist labels sorted by ZOrder in Start; entry i of hKeys is shown in hList[i].
	/// </summary>
	private dfLabel[] hList;
	private string[] hKeys;
	/// <summary>
	/// Number of hotspot entries still below their max. partBack counts it down and hides the panel
	/// when it reaches zero.
	/// </summary>
	private int hcount;
	private int combSiz;
	private List<string> diaryList = new List<string>();
	private List<string> taskList = new List<string>();
	/// <summary>
	/// Diary state: 0 for a normal open or close, 1 while a new note auto-opens the diary, 2 while
	/// it closes again after the note.
	/// </summary>
	private int diaryNotif;
	private cmlData datoEvent;
	/// <summary>
	/// Set by the first back click so repeats do nothing; goScena clears it once the next scene
	/// fades in.
	/// </summary>
	private bool backblock = false;
	/// <summary>
	/// Nesting depth of randomPersistent, used to bound how many re-asks happen in a row.
	/// </summary>
	private int chiesti = 0;
	private List<string> specialHOitems = new List<string>();
	private dfTextureSprite maskCongiuDF;
	private dfTweenFloat maskCongiuTween;
	private dfTextureSprite braccioPlayerDF;
	private dfTweenFloat braccioPlayerTween;
	/// <summary>
	/// Base names for the game save and the preferences file; savemeSetup sets the shared
	/// extension.
	/// </summary>
	private string fileName = "gamedatasurvey";
	private string userPrefs = "userprefsurvey";
	private string estensioneSave = ".dat";
	private bool isResourceEncrypted = true;
	private bool isSavemeEncrypted = true;
	/// <summary>
	/// Captured when the options panel opens; the SFX buttons on that panel push new volumes to
	/// these sources.
	/// </summary>
	private sourceAudio[] sAudioInScena;

	//GUI CONTROLLER ENTE
	public static gC gControl = null;
	public delegate void GuiControllerEventHandler(object source, UDEAEvent e);
	/// <summary>
	/// Raised with null arguments by load and zoomScenaFinal just before the fade to black.
	/// </summary>
	public event GuiControllerEventHandler AbbandonaScena;
	/// <summary>
	/// randomPersistent invokes one randomly chosen subscriber of this event, passing true as the
	/// source.
	/// </summary>
	public event GuiControllerEventHandler showEnte;
	public event GuiControllerEventHandler skipEvent;

	/// <summary>
	/// Written into every save under "version".
	/// </summary>
	private int versio = 1; // usa per distinguere versioni diverse di Save game


	void Awake()
	{ 
		// Assigned first, so the static reference exists before any other Awake or Start reads it.
		gControl = this;

		// Keeps the interface alive across loads, which is why OnLevelWasLoaded runs here for
		// every scene.
		DontDestroyOnLoad(transform.gameObject);

	    combSiz = 0; // setta la grandezza della barra del combinatore a 0 slot
		diaryNotif = 0;

		// Puts the three sparkle particle systems at sorting order 0.
		spark.GetComponent<Renderer>().sortingOrder = 0;
		sparkhelp.GetComponent<Renderer>().sortingOrder = 0;
		sparkTask.GetComponent<Renderer>().sortingOrder = 0;
	}

	// metodo di ricezione eventi CML
	void OnKeyEventHappened(object source, UDEAEvent e)
	{   
		// The event source carries the node that changed; its data_type is the key name. The
		// checks below are independent, so one event can match more than one of them.
		datoEvent = source as cmlData; 

		//BOTTONE BACK
		if(datoEvent.data_type == "nobackbutton")
		{
			// A value of 0 means the back button is allowed; any other value disables it.
			if(datoEvent.Int("value") == 0)
			{
				backBtn.Enable();	
			}else{
				backBtn.Disable(); 
			}
		}

		// A "noinput" value of 0 unlocks the whole interface; any other value locks it through
		// utilizationSet.
		if(datoEvent.data_type == "noinput")//INPUT
		{
			if(datoEvent.Int("value") == 0)
			{
				utilizationSet(true);
			}else{
				utilizationSet(false);
			}
		}

		//MASCHERA CONGIURATO
		if(!maskCongiuOn){
			// Fades the mask in only when the token turns on inside one of the two configured
			// scenes, and only if it is not already on.
			if(datoEvent.data_type == tokenMascheraAttiva && datoEvent.Int("value") == 1)
			{
				if(level == scenaMaskCongiurato || level == scenaPreMaskCongiurato)
				{
					turnMaskCongiuOn();
				}
			}
		}

		//CAMBIO COLORE HOSPECIAL
		if(!UDEA.GameKeys.isStringEmpty(level, "ho") && specialHOitems.Count > 0 && hKeys.Length > 0)
		{
			string dest = datoEvent.String("dest");
			for(int hhk = 0; hhk < hKeys.Length; hhk++)
			{
				if(hKeys[hhk] == dest)
				{			
					hList[hhk].Color = HONormal;
					break;
				}
			}
		}

		// Nodes with type "task" drive the task list: value 1 adds the entry and any other value
		// removes it. Both paths ignore repeats.
		if(datoEvent.String("type") == "task")
		{
			if(datoEvent.Int("value") == 1)
			{
				addToTaskList(datoEvent.data_type);
			}else{
				removeFromTaskList(datoEvent.data_type);
			}
		}

		// Every key event re-evaluates the tutorial labels and the skip-tutorial button.
		tutorialCheck();
	}

	void Update()
	{
		// In windowed mode at a display of at most 800×600, the game forces fullscreen and shows a
		// notice. For example, an 800×600 display is forced, while 1024×600 is not because of the
		// width test.
		if(!Screen.fullScreen)
		{
			if(Screen.currentResolution.width <= 800)
			{
				if(Screen.currentResolution.height <= 600)
				{
					Screen.fullScreen = true;
					showWindowedPanel();
				}
			}
		}
	}

	/// <summary>
	/// Dismisses the windowed-mode notice and sets "noinput" back to 0.
	/// </summary>
	public void OnWindowedAction(dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		hideWindowedPanel();
		UDEA.GameKeys.Seti("noinput", 0, "value");
	}


	/// <summary>
	/// Sets "noinput" to 1 before showing the panel, so the game stays locked while the notice is
	/// up.
	/// </summary>
	private void showWindowedPanel(){
		UDEA.GameKeys.Seti("noinput", 1, "value");
		
		invSound.slPlay(0.9f, 1.1f);

		panWindowed.gameObject.SetActive(true);
		panWindowed.Enable();
		panWindowed.Show();

		lblWindowed.gameObject.SetActive(true);
		lblWindowed.Enable();
		lblWindowed.Show();
		lblWindowed.Text = "The application does not support\nwindowed mode at this resolution.";

		btnWindowed.gameObject.SetActive(true);
		btnWindowed.Enable();
		btnWindowed.Show();
	}

	/// <summary>
	/// Undoes showWindowedPanel in reverse order, ending with deactivation. Start calls it so the
	/// notice begins hidden.
	/// </summary>
	private void hideWindowedPanel(){
		invSound.slPlay(0.9f, 1.1f);

		btnWindowed.Hide();
		btnWindowed.Disable();
		btnWindowed.gameObject.SetActive(false);

		lblWindowed.Hide();
		lblWindowed.Disable();
		lblWindowed.gameObject.SetActive(false);


		panWindowed.Hide();
		panWindowed.Disable();
		panWindowed.gameObject.SetActive(false);
	}

	/// <summary>
	/// Locks input and shows the confirmation panel for skipping the tutorial.
	/// </summary>
	private void showSkipTutPanel(){
		UDEA.GameKeys.Seti("noinput", 1, "value");
		
		panTutorial.gameObject.SetActive(true);
		panTutorial.Enable();
		panTutorial.Show();
		
		skipNoBtn.Enable();
		skipNoBtn.Show();
		skipYesBtn.Enable();
		skipYesBtn.Show();
	}

	/// <summary>
	/// Hides the confirmation and sets "noinput" back to 0. OnLevelWasLoaded also calls it, so a
	/// panel left open does not carry into the next scene.
	/// </summary>
	private void hideSkipTutPanel(){
		skipYesBtn.Hide();
		skipNoBtn.Hide();
		skipYesBtn.Disable();
		skipNoBtn.Disable();
		
		panTutorial.Hide();
		panTutorial.Disable();
		panTutorial.gameObject.SetActive(false);
		
		UDEA.GameKeys.Seti("noinput", 0, "value");
	}

	public void OnSkipTutorialBtn(dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		invSound.slPlay(0.9f, 1.1f);
		showSkipTutPanel();
	}

	public void OnSkipTutorialNoBtn (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		invSound.slPlay(0.9f, 1.1f);
		hideSkipTutPanel();
	}
	
	/// <summary>
	/// Skipping zeroes every tutorial step, arrow and text key. It then marks the newspaper and pin
	/// steps as already done, removes the three newspaper slots from the inventory and calls
	/// CMB.doCombineAll.
	/// </summary>
	public void OnSkipTutorialYesBtn (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		invSound.slPlay(0.9f, 1.1f);
		hideSkipTutPanel();
		UDEA.GameKeys.Seti("tutSkipped", 1, "value");

		UDEA.GameKeys.Seti("tutStep0", 0, "value");
		UDEA.GameKeys.Seti("tutStep1", 0, "value");
		UDEA.GameKeys.Seti("tutStep2", 0, "value");
		UDEA.GameKeys.Seti("tutStep5", 0, "value");
		UDEA.GameKeys.Seti("tutStep6", 0, "value");
		UDEA.GameKeys.Seti("cambioTutStep", 0, "value");
		
		UDEA.GameKeys.Seti("frecciaTut1_scena", 0, "value");
		UDEA.GameKeys.Seti("frecciaTut2_scena", 0, "value");
		UDEA.GameKeys.Seti("frecciaTut3_scena", 0, "value");
		UDEA.GameKeys.Seti("frecciaTut4_scena", 0, "value");
		UDEA.GameKeys.Seti("frecciaTut5_scena", 0, "value");
		UDEA.GameKeys.Seti("tutorial1_testo", 0, "value");
		UDEA.GameKeys.Seti("tutorial2_testo", 0, "value");

		UDEA.GameKeys.Seti("giornaleparte1_item", 0, "value");
		UDEA.GameKeys.Seti("giornaleparte2_item", 0, "value");
		UDEA.GameKeys.Seti("giornaleparte2_grafica", 0, "value");
		UDEA.GameKeys.Seti("giornaleparte1_preso", 1, "value");
		UDEA.GameKeys.Seti("giornaleparte2_preso", 1, "value");
		UDEA.GameKeys.Seti("giornalecombinato_inserito", 1, "value");
		UDEA.GameKeys.Seti("puntina1_grafica", 1, "value");
		UDEA.GameKeys.Seti("puntina2_grafica", 1, "value");
		UDEA.GameKeys.Seti("puntina3_grafica", 1, "value");
		UDEA.GameKeys.Seti("puntina4_grafica", 1, "value");
		UDEA.GameKeys.Seti("puntina1_drag", 0, "value");
		UDEA.GameKeys.Seti("puntina2_drag", 0, "value");
		UDEA.GameKeys.Seti("puntina3_drag", 0, "value");
		UDEA.GameKeys.Seti("puntina4_drag", 0, "value");
		UDEA.GameKeys.Seti("puntina1_inserita", 1, "value");
		UDEA.GameKeys.Seti("puntina2_inserita", 1, "value");
		UDEA.GameKeys.Seti("puntina3_inserita", 1, "value");
		UDEA.GameKeys.Seti("puntina4_inserita", 1, "value");
		UDEA.GameKeys.Seti("giornalecombinato_grafica", 1, "value");
		UDEA.GameKeys.Seti("espositore_detail", 0, "value");
		UDEA.GameKeys.Seti("task_incontranonno", 1, "value");
		slotRemove("giornaleparte1");
		slotRemove("giornaleparte2");
		slotRemove("giornalecombinato");
		CMB.doCombineAll();

		// Runs while tutCompleto is still 0, with tutSkipped now 1 and the steps zeroed. That
		// turns off every step label and hides the skip button before the completion keys are
		// written.
		tutorialCheck();

		UDEA.GameKeys.Seti("playtutorial", 0, "value");
		UDEA.GameKeys.Seti("tutCompleto", 1, "value");

		// In the first scene, a text is shown unless the first task has already been added.
		if(Application.loadedLevelName == "Due_Canti_01" && firstTask == false)
		{
			ttx.showText(babel.trd("l000572"), "invback_faded");
		}

		// Reports the skip to Unity Analytics as a "GameActions" custom event.
		var customData = new Dictionary<string, object>()
		{
			{ "TutorialSkipped", 1 },
		};
		UnityAnalytics.CustomEvent("GameActions", customData);
	}

	public void tutorialCheck()
	{
		// Labels are managed only while the tutorial is incomplete and being played. In any other
		// case only the skip button is hidden.
		if(UDEA.GameKeys.Valuei("tutCompleto", "value") == 0 && UDEA.GameKeys.Valuei("playtutorial", "value") == 1)
		{ 
			//STEP 0 ---> CICLO
			if(UDEA.GameKeys.Valuei("tutStep0", "value") == 1)
			{
				// The difficulty node's value picks which field to read: a value of "x" reads
				// "helpcooldown_x". A result of zero or less makes the labels appear instantly.
				cmlData dif = UDEA.GameKeys.GetFirstNodeOfType("difficulty");
				float diffcool = dif.Float("helpcooldown_"+dif.String("value"));
				bool insta = (diffcool <= 0) ? true : false;

				foreach(autoLabel tg in tutGruppo01)
				{
					// Only inactive labels are switched on and only active ones are switched off,
					// so a label already in the right state is left alone.
					if(tg.gameObject.activeInHierarchy == false)
					{
						tg.setOn(insta);
					}
				}
			}else{
				foreach(autoLabel tg in tutGruppo01)
				{
					if(tg.gameObject.activeInHierarchy == true)
					{
						tg.setOff();
					}
				}
			}

			//STEP 2 ---> CICLO
			if(UDEA.GameKeys.Valuei("tutStep2", "value") == 1)
			{
				foreach(autoLabel tg in tutGruppo02)
				{
					if(tg.gameObject.activeInHierarchy == false)
					{
						tg.setOn(false);
					}
				}
			}else{
				foreach(autoLabel tg in tutGruppo02)
				{
					if(tg.gameObject.activeInHierarchy == true)
					{
						tg.setOff();
					}
				}
			}

			//STEP 5 --->  CICLO OFF
			if(UDEA.GameKeys.Valuei("tutStep5", "value") == 0)
			{
				foreach(autoLabel tg in tutGruppo03)
				{
					if(tg.gameObject.activeInHierarchy == true)
					{
						tg.setOff();
					}
				}
			}

			//STEP 6 --->  CICLO OFF
			if(UDEA.GameKeys.Valuei("tutStep6", "value") == 0)
			{
				foreach(autoLabel tg in tutGruppo04)
				{
					if(tg.gameObject.activeInHierarchy == true)
					{
						tg.setOff();
					}
				}
			}

			//PASSATO O NON PASSATO
			if(UDEA.GameKeys.Valuei("tutSkipped", "value") == 0)
			{ 
				skipTutBtn.gameObject.SetActive(true);
				skipTutBtn.Enable();
				skipTutBtn.Show();
			}else{
				skipTutBtn.Hide();
				skipTutBtn.Disable();
				skipTutBtn.gameObject.SetActive(false);
			}
		}else{
			skipTutBtn.Hide();
			skipTutBtn.Disable();
			skipTutBtn.gameObject.SetActive(false);
		}


	}

	/// <summary>
	/// true unlocks and false locks. Unlocking does not restore earlier button states; it
	/// recomputes them from the combiner's contents and the scene's keys.
	/// </summary>
	void utilizationSet(bool op){
		if(op){   //SBLOCCA TUTTO

			sC.noInput = false; //INPUT

			//INVENTARIO
			invbtn.Enable();
			//COMBINATORE

			//COUNT NUMERO SLOT COMB
			int cmbSlSize = 0;
			// Counts occupied combiner slots, which decides the buttons below.
			for(int y = 0; y < combSlots.Length; y++)
			{
				if(combSlots[y].droppedSlot != null){cmbSlSize ++;}
			} //COUNT NUMERO SLOT COMB--FINE

			// Two or more items enable the combine-action button, otherwise the plain combiner
			// button. Any item in the combiner disables the inventory button, overriding the
			// Enable call above.
			if(cmbSlSize >= 2)
			{cmbactbtn.Enable();
			}else{cmbbtn.Enable();
			}
			if(cmbSlSize >= 1)
			{invbtn.Disable();
			}else{invbtn.Enable();}
			scrlSx.Enable();
			scrlDx.Enable();
			//MENU
			if(level == UDEA.GameKeys.Value("noback", "value") || 
			   UDEA.GameKeys.Valuei("daystate", "value") == 1 && UDEA.GameKeys.isStringEmpty(level, "destd") || 
			   UDEA.GameKeys.Valuei("daystate", "value") == 0 && UDEA.GameKeys.isStringEmpty(level, "destn"))
			{backBtn.Disable();}else{backBtn.Enable();}
			// With no clock destination the button is disabled; before the clock is owned it is
			// hidden; otherwise it is enabled and the day/night status shows.
			if(UDEA.GameKeys.isStringEmpty(level, "clock"))
			{	clockBtn.Disable();
				statu.IsVisible = false;
			}else if(UDEA.GameKeys.Valuei("orologio_completo", "value") == 0)
			{	clockBtn.IsVisible = false;
				statu.IsVisible = false;
			}else{
				clockBtn.Enable();
				statu.IsVisible = true;
			}



			menuBtn.Enable();
			//HELP
			cmlData dif = UDEA.GameKeys.GetFirstNodeOfType("difficulty");
			float diffcool = dif.Float("helpcooldown_"+dif.String("value"));
			
			// Help is enabled only when the difficulty gives a positive cooldown and no cooldown
			// tween is still running.
			if(diffcool <= 0)
			{helpBtn.Disable();
			}else{
				if(!helpCooldown.IsPlaying)
				{helpBtn.Enable();}
			}

			diaryBtn.Enable();
			mapBtn.Enable();

			//SBLOCCA INVENTARIO
			slot[] allSlots = invScrl.GetComponentsInChildren<slot>();
			foreach(slot sl in allSlots)
			{
				sl.setUsability(false);
			}

			//SBLOCCA COMBINATORE
			dfSprite[] comb = cmbScrl.GetComponentsInChildren<dfSprite>();
			foreach(dfSprite sprite in comb)
			{
				// Half opacity on every combiner sprite is the visual cue that the combiner is
				// locked.
				sprite.Opacity = 1.0f;  //COLORE ALPHA
			}

			cmbScrl.Enable();

		}else{   //BLOCCA TUTTO
			
			sC.noInput = true; //INPUT

			//INVENTARIO
			invbtn.Disable();
			//COMBINATORE
			cmbbtn.Disable();
			cmbactbtn.Disable();
			scrlSx.Disable();
			scrlDx.Disable();
			//MENU
			backBtn.Disable();
			clockBtn.Disable();
			statu.IsVisible = false;
			menuBtn.Disable();
			helpBtn.Disable();
			diaryBtn.Disable();
			mapBtn.Disable();

			//BLOCCA INVENTARIO
			slot[] allSlots = invScrl.GetComponentsInChildren<slot>();
			foreach(slot sl in allSlots)
			{
				sl.setUsability(true);
			}

			//BLOCCA COMBINATORE
			cmbScrl.Disable();

			dfSprite[] comb = cmbScrl.GetComponentsInChildren<dfSprite>();
			foreach(dfSprite sprite in comb)
			{
				sprite.Opacity = 0.5f;  //COLORE ALPHA
			}

		}


	}

	//SCENE RESIDENTI
	void OnLevelWasLoaded()
	{
		// Runs for every scene because the object persists. The loader, "coda" and "vuota" scenes
		// only bring the black cover to the front and stop the fade, and skip all setup, including
		// the goScena fade-in.
		level = Application.loadedLevelName;
		//SCENE RESIDENTI OFF

		if(level == "loader" || level == "coda" || level == "vuota")
		{
			bigBlack.BringToFront();
			black.Stop();
		}else{
			skipBtn.Hide();
			skipBtn.Disable();
			//GESTIONE FACCIA TUNNEL
			if(level == "tunnel")
			{
				hPanel.gameObject.SetActive(false);
				panCentro.gameObject.SetActive(true);
				
				// The tunnel scene must contain a "newCamera" object with an AudioListener; its
				// listener replaces the main one while the main camera and occluder are off.
				AudioListener tunnelListener = GameObject.Find("newCamera").GetComponent<AudioListener>();
				sC.cameraMain.enabled = false;
				sC.audioListener.enabled = false;
				tunnelListener.enabled = true;
				sC.occluder.enabled = false;
				
				utilizationSet(false);

				// The tunnel fades in at once instead of waiting for goScena.
				black.StartValue = 1f;
				black.EndValue = 0f;
				black.Length = 0.25f;
				black.Play();

				// Closes open panels, the combiner before the inventory, because cmbGo and invGo
				// only toggle.
				if(invOpen == true)
				{
					if(cmbOpen == true){
						cmbGo();
					}
					invGo();
				}
			}else{

				//FADE
				sC.occluder.enabled = true;
				sC.audioListener.enabled = true;
				sC.cameraMain.enabled = true;
				//INPUT
				utilizationSet(true);
				backBtn.Enable();
				statu.IsVisible = true;

				// Same back-button rule as in utilizationSet, applied after Enable so it can
				// override it.
				if(level == UDEA.GameKeys.Value("noback", "value") || 
				   UDEA.GameKeys.Valuei("daystate", "value") == 1 && UDEA.GameKeys.isStringEmpty(level, "destd") || 
				   UDEA.GameKeys.Valuei("daystate", "value") == 0 && UDEA.GameKeys.isStringEmpty(level, "destn"))
				{backBtn.Disable();
				}

				clockBtn.Enable();
				statu.IsVisible = true;

				if(UDEA.GameKeys.isStringEmpty(level, "clock"))
				{	clockBtn.Disable();
					statu.IsVisible = false;
				}

				//HOTSPOT SCENES
				if(UDEA.GameKeys.isStringEmpty(level, "ho"))
				{
					specialHOitems.Clear();
					hPanel.gameObject.SetActive(false);
					panCentro.gameObject.SetActive(true);

				}else{
					hPanel.gameObject.SetActive(true);
					panCentro.gameObject.SetActive(false);
					temphinv.Clear();
					temphinv = UDEA.GameKeys.DataWithField("type", UDEA.GameKeys.Value(level, "ho"), true);
					specialHOitems.Clear();
					// "hospec" lists the special keys, separated by commas or spaces; those
					// entries take the HOSpecial color.
					specialHOitems = UDEA.GameKeys.Value(level, "hospec").Split(new char[]{',',' '},StringSplitOptions.RemoveEmptyEntries).ToList();

					hKeys = new string[temphinv.Count];
					hcount = 0;

					// hList must hold at least temphinv.Count labels. Each label gets text from
					// babel.trd of the entry's "name".
					for(int hhc = 0; hhc < hKeys.Length; hhc ++)
					{
						hKeys[hhc] = temphinv[hhc].data_type;
						hList[hhc].Text = babel.trd(temphinv[hhc].String("name"));
						
						if(specialHOitems.Count > 0 && specialHOitems.Contains(hKeys[hhc])){
							hList[hhc].Color = HOSpecial;
						}else{
							hList[hhc].Color = HONormal;
						}

						// When max is above 1 a counter is added: value 2 with max 5 shows the
						// name followed by " 2/5".
						if(temphinv[hhc].Int("max") > 1){
							hList[hhc].Text += " "+temphinv[hhc].String("value")+"/"+temphinv[hhc].String("max");
						}

						// Finished entries are dimmed to 0.25 and left out of hcount; if all are
						// finished, the checklist panel is not shown.
						if(temphinv[hhc].Int("value") == temphinv[hhc].Int("max")){
							hList[hhc].Opacity = 0.25f;
						}else{
							hList[hhc].Opacity = 1f;
							hcount ++;
						}
					}



					if(hcount == 0)
					{
						hPanel.gameObject.SetActive(false);
						panCentro.gameObject.SetActive(true);
					}
				}

				// Once the clock is owned, the status sprite and the lantern icon key follow
				// daystate: 0 means night and a lit lantern icon.
				if(UDEA.GameKeys.Valuei("orologio_completo", "value") == 0)
				{
					clockBtn.IsVisible = false;
				statu.IsVisible = false;
				}else{
					clockBtn.IsVisible = true;
					//CHECK FACCIA ORA STATU
					if(UDEA.GameKeys.Valuei("daystate", "value") == 0){
						statu.SpriteName = "night";
						UDEA.GameKeys.Set("lanterna_accesa", "icona_lanterna_accesa", "icon"); 
					}else{
						statu.SpriteName = "day";
						UDEA.GameKeys.Set("lanterna_accesa", "icona_lanterna_spenta", "icon");
					}

					if(UDEA.GameKeys.Valuei("tutCompleto", "value") == 0)
					{
						// Tutorial step 6 labels are switched on only in this scene.
						if(UDEA.GameKeys.Valuei("tutStep6", "value") == 1 && 
						   level == "Sagrato_giorno_02")
						{
							foreach(autoLabel tg in tutGruppo04)
							{
								if(tg.gameObject.activeInHierarchy == false)
								{
									tg.setOn(false);
								}
							}
						}
					}
				}

			}

			//TROVA LANTERNA
			slot[] allSlots = invScrl.GetComponentsInChildren<slot>();
			// Finds the lantern slot, puts it first with ZOrder 0 and refreshes its icon from the
			// "icon" key written above.
			foreach(slot sl in allSlots)
			{
				if(sl.id == "lanterna_accesa")
				{
					lanterna = sl;
					lanterna.me.ZOrder = 0;
					lanterna.icona.SpriteName = UDEA.GameKeys.Value(lanterna.id, "icon");
					break;
				}
			}

			//TESTONE ISTANTE
			if(!UDEA.GameKeys.isStringEmpty(level, "txt"))
			{
				if(UDEA.GameKeys.Valuei(level, "txc") > 0)
				{
					// In the first scene, a player not taking the tutorial gets the "txtsp" text
					// and the first task at once. Antiquario_ho1 shows its text only during the
					// tutorial.
					if(level == "Due_Canti_01")
					{
						if(UDEA.GameKeys.Valuei("playtutorial", "value") == 1)
						{
							ttx.showTextDelay(babel.trd(UDEA.GameKeys.Value(level, "txt")), 0.5f);
						}else{
							ttx.showTextDelay(babel.trd(UDEA.GameKeys.Value(level, "txtsp")), 0.5f);
							UDEA.GameKeys.Seti("task_incontranonno", 1, "value");
						}
					}else if(level == "Antiquario_ho1")
					{
						if(UDEA.GameKeys.Valuei("playtutorial", "value") == 1)
						{
							ttx.showTextDelay(babel.trd(UDEA.GameKeys.Value(level, "txt")), 0.5f);
						}
					}else{
						ttx.showTextDelay(babel.trd(UDEA.GameKeys.Value(level, "txt")), 0.5f);
					}
					
					Invoke("delaiedctxt", 0.5f);
				}
			}

			// The mask appears at once, without a fade, when the token is on and the scene is a
			// mask scene. Leaving those scenes, or the token turning off, schedules a fade-out
			// after ritardoMask. CancelInvoke keeps only one fade-out pending.
			if(UDEA.GameKeys.Valuei(tokenMascheraAttiva, "value") == 1)
			{
				if(level == scenaMaskCongiurato || level == scenaPreMaskCongiurato)
				{
					if(!maskCongiuOn)
					{
						setMaskCongiuOn();
					}
				}else{
					if(maskCongiuOn)
					{
						CancelInvoke("turnMaskCongiuOff");
						Invoke("turnMaskCongiuOff", ritardoMask);
					}
				}
			}else{
				if(maskCongiuOn)
				{
					CancelInvoke("turnMaskCongiuOff");
					Invoke("turnMaskCongiuOff", ritardoMask);
				}
			}	

			// Clears the skip confirmation and any task notification left over from the previous
			// scene.
			hideSkipTutPanel();
			hideTaskNotify();

			tutorialCheck();//TUTORIAL
			
			// Tutorial step 5 labels are switched on only in these two scenes.
			if(UDEA.GameKeys.Valuei("tutCompleto", "value") == 0)
			{
				if(UDEA.GameKeys.Valuei("tutStep5", "value") == 1)
				{
					if(level == "Antiquario_01" || level == "Orologiaio_01")
					{
						foreach(autoLabel tg in tutGruppo03)
						{
							tg.setOn(false);
						}
					}
				}
			}
			
			// Polls every 0.1 s; goScena cancels the polling and fades in once the scene reports
			// it has started.
			InvokeRepeating("goScena", 0.1f, 0.1f);
		}//SCENE RESIDENTI--FINE
	}

	void goScena()
	{
		// The scene is not ready yet; the repeating invoke tries again.
		if(!sC.started)
		{
			return;
		}

		CancelInvoke("goScena");
		
		black.StartValue = 1f;
		black.EndValue = 0f;
		black.Length = 0.25f;
		// The new scene is now in place, so the back button may work again.
		backblock = false;
		black.Play();
	}

	void delaiedctxt()
	{
		// Lowers the scene's intro-text counter by one after the text has been shown.
		UDEA.GameKeys.Subtract(level, 1f, "txc");
	}

	// START
	void Start() 
	{
		//SAVEME
		savemeSetup();
		//END SAVEME

		maskCongiuDF = maskCongiuObj.GetComponent<dfTextureSprite>();
		// The mask and arm objects must carry both a dfTextureSprite and a dfTweenFloat; these are
		// cached once here.
		maskCongiuTween = maskCongiuObj.GetComponent<dfTweenFloat>();
		
		braccioPlayerDF = braccioPlayer.GetComponent<dfTextureSprite>();
		braccioPlayerTween = braccioPlayer.GetComponent<dfTweenFloat>();

		partHere = standPart;
		partHere2 = standPart2;

		// Restores the open or closed state of both panels from the keys, so invGo and cmbGo
		// toggle the right way.
		invOpen = (UDEA.GameKeys.Valuei("invpanel", "value") == 0) ? false : true;
		cmbOpen = (UDEA.GameKeys.Valuei("combpanel", "value") == 0) ? false : true;
		
		//REMOVE LISTENERS
		invbtn.Click 		-= OnInvClick;
		cmbbtn.Click 		-= OnCmbClick;
		cmbactbtn.Click 	-= OnCmbActClick;
		invIn.TweenCompleted -= OnInvInComplete;
		cmbIn.TweenCompleted -= OnCmbInComplete;
		scrlSx.Click 		-= OnInvScrSxClick;
		scrlDx.Click 		-= OnInvScrDxClick;
		backBtn.Click 		-= OnBackBtnClicked;
		clockBtn.Click 		-= OnClockBtnClicked;
		black.TweenCompleted  -= OnEndFade;
		menuBtn.Click 		-= OnMenuButton;
		helpBtn.Click 		-= OnHelpButton;
		saveBtn.Click 		-= OnSaveButton;
		optionsBtn.Click 	-= OnOptionsButton;
		optionsOkBtn.Click  -= OnOptionsOkButton;
		musicPlusBtn.Click  -= OnMusicVolPlusButton;
		musicMinusBtn.Click -= OnMusicVolMinusButton;
		sfxPlusBtn.Click 	-= OnSfxVolPlusButton;
		sfxMinusBtn.Click 	-= OnSfxVolMinusButton;

		diaryBtn.Click 		-= OnDiaryButton;
		diaryBtn2.Click 	-= OnDiaryButton;
		diaryIn.AnimationCompleted -= diaryEnded;

		CMLGameKeys.OnKeyEvent 	-= OnKeyEventHappened; //CML WATCH

		menuIn.TweenCompleted -= onMenuCompleted;
		exitBtn.Click 		-= OnExitButton;
		exitNoSave.Click 	-= OnExitButtonNoSave;
		resumeBtn.Click 	-= OnResumeButton;
		menuPanel.Click		-= OnPanelMenu;
		diaryNext.Click		-= OnDiaryNext;
		diaryPrev.Click		-= OnDiaryPrev;
		diaryTwn.TweenCompleted -= diaryFade;
		mapBtn.Click       	-= OnMapButton;
		skipBtn.Click       -= OnSkipButton;
		skipBtnTwn.TweenCompleted-= OnSkipBtnFadeComplete;
		maskCongiuTween.TweenCompleted -= OnMaskCongiuTweenComplete;
		skipTutBtn.Click       -= OnSkipTutorialBtn;
		skipNoBtn.Click        -= OnSkipTutorialNoBtn;
		skipYesBtn.Click       -= OnSkipTutorialYesBtn;
		taskListTween.TweenCompleted -= OnListBoxTweenEnd;
		taskNotifyTween.TweenCompleted -= hideTaskNotify;
		btnWindowed.Click 	   -= OnWindowedAction;

		//ASSIGN LISTENERS
		invbtn.Click 		+= OnInvClick;
		cmbbtn.Click 		+= OnCmbClick;
		cmbactbtn.Click 	+= OnCmbActClick;
		invIn.TweenCompleted += OnInvInComplete;
		cmbIn.TweenCompleted += OnCmbInComplete;
		scrlSx.Click 		+= OnInvScrSxClick;
		scrlDx.Click 		+= OnInvScrDxClick;
		backBtn.Click 		+= OnBackBtnClicked;
		clockBtn.Click 		+= OnClockBtnClicked;
		black.TweenCompleted  	+= OnEndFade;
		menuBtn.Click 		+= OnMenuButton;
		helpBtn.Click 		+= OnHelpButton;
		saveBtn.Click 		+= OnSaveButton;
		optionsBtn.Click 	+= OnOptionsButton;
        optionsOkBtn.Click  += OnOptionsOkButton;
        musicPlusBtn.Click  += OnMusicVolPlusButton;
        musicMinusBtn.Click += OnMusicVolMinusButton;
        sfxPlusBtn.Click    += OnSfxVolPlusButton;
        sfxMinusBtn.Click   += OnSfxVolMinusButton;
		diaryBtn.Click 		+= OnDiaryButton;
		diaryBtn2.Click 	+= OnDiaryButton;
		diaryIn.AnimationCompleted += diaryEnded;

		CMLGameKeys.OnKeyEvent 	+= OnKeyEventHappened; //CML WATCH

		menuIn.TweenCompleted += onMenuCompleted;
		exitBtn.Click 		+= OnExitButton;
		exitNoSave.Click 	+= OnExitButtonNoSave;
		resumeBtn.Click 	+= OnResumeButton;
		menuPanel.Click		+= OnPanelMenu;
		diaryNext.Click		+= OnDiaryNext;
		diaryPrev.Click		+= OnDiaryPrev;
		diaryTwn.TweenCompleted += diaryFade;
		mapBtn.Click       	+= OnMapButton;
		skipBtn.Click       += OnSkipButton;
		skipBtnTwn.TweenCompleted += OnSkipBtnFadeComplete;
		maskCongiuTween.TweenCompleted += OnMaskCongiuTweenComplete;

		skipTutBtn.Click       	+= OnSkipTutorialBtn;
		skipNoBtn.Click        	+= OnSkipTutorialNoBtn;
		skipYesBtn.Click       	+= OnSkipTutorialYesBtn;

		taskListTween.TweenCompleted += OnListBoxTweenEnd;
		taskNotifyTween.TweenCompleted += hideTaskNotify;

		btnWindowed.Click 		+= OnWindowedAction;
		//ASSIGN LISTENERS END

		invIn.StartValue = new Vector3(panCentro.Position.x, invIn.StartValue.y, invIn.StartValue.z);          
		invIn.EndValue = new Vector3(panCentro.Position.x, invIn.EndValue.y, invIn.EndValue.z);

		cmbIn.StartValue = new Vector3(panBack.RelativePosition.x, cmbIn.StartValue.y, cmbIn.StartValue.z);          
		cmbIn.EndValue = new Vector3(panBack.RelativePosition.x, cmbIn.EndValue.y, cmbIn.EndValue.z);

		//id scena
		level = Application.loadedLevelName;
		//disabilita bottone back se giusto
		if(Application.loadedLevelName == UDEA.GameKeys.Value("noback", "value"))
		{backBtn.Disable();}else{backBtn.Enable();}

		invBase = invScrl.transform;

		//inizializza ho
		hList = hScrl.GetComponentsInChildren<dfLabel>();
		
		//ordina pannello ho
		for(int z1 = (hList.Length - 1); z1 >= 0; z1--)
		{
			for(int z2 = 0; z2 < z1; z2 ++)
			{
				if(hList[z2].ZOrder > hList[z2+1].ZOrder)
				{
					dfLabel ztemp = hList[z2];
					hList[z2] = hList[z2+1];
					hList[z2+1] = ztemp;
				}
			}
		}
		
		//spegni testi ho
		for(int h = 0; h < hList.Length; h ++)
		{
			// Checklist labels start blank and invisible until a hotspot scene fills them.
			hList[h].Text = string.Empty;
			hList[h].Opacity = 0.0f;
		}
		
		//spegni menu
		menuPanel.Opacity = 0.0f;
		menuPanel.gameObject.SetActive(false);
		
		//setup combinatore
		combSlots = combBase.GetComponentsInChildren<slotComb>();
		// Each combiner slot gets its index as both ZOrder and idx, and starts empty.
		for(int i = 0; i < combSlots.Length; i ++)
		{
			dfPanel zp = combSlots[i].GetComponent<dfPanel>();
			zp.ZOrder = i;
			combSlots[i].droppedSlot = null;
			combSlots[i].idx = i;
		}
		
		cmbbtn.Show();
		cmbbtn.Enable();
		cmbactbtn.Hide();
		cmbactbtn.Disable();
		
		//diario	
		panDiary.Opacity = 0.0f;
		panDiary.Hide();
		panDiary.Disable();
		panDiary.gameObject.SetActive(false);
		diaryList = new List<string>();
		
		//opzioni
		panOptions.Hide();
		panOptions.Disable();

		setMaskCongiuOff();
		setBraccioPlayerOff();

		crackSprite.Hide();
		crackSprite.Opacity = 0f;
		crackSprite.Disable();

		taskListOpen = false;

		//HELP OFF DA INIZIO
		cmlData dif = UDEA.GameKeys.GetFirstNodeOfType("difficulty");
		float diffcool = dif.Float("helpcooldown_"+dif.String("value"));
		
		// A difficulty with no positive help cooldown keeps help disabled from the start.
		if(diffcool <= 0)
		{helpBtn.Disable();}

		hideWindowedPanel();

		firstTask = false;
		menuOpen = false;
		started = true;
		// Cleared here; OnLevelWasLoaded or itemTake finds the lantern slot later.
		lanterna = null;
	}

	public void crackScreen(Vector2 position, float durata)
	{
		// Converts the screen point to GUI space. The viewport x gives the sound pan: x 0 gives
		// -1, 0.5 gives 0, and 1 gives 1.
		Vector3 cP = crackSprite.GetManager().WorldPointToGUI(sC.cameraMain.ScreenToWorldPoint(position));
		Vector2 vP = sC.cameraMain.ScreenToViewportPoint(position);
		float apan = (vP.x - 0.5f) * 2f;

		// Subtracts half the scaled size so the crack is centred on the hit point, not anchored at
		// its corner.
		cP.x -= (crackSprite.Width * 0.5f) * crackSprite.transform.localScale.x;
		cP.y -= (crackSprite.Height * 0.5f) * crackSprite.transform.localScale.y;

		crackSprite.RelativePosition = cP;
		crackSound.pan = apan;
		crackSound.slPlay();

		crackSprite.Enable();
		crackSprite.Show();
		// A random rotation keeps repeated cracks from looking the same.
		crackSprite.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(0f, 360f));
		crackSprite.Opacity = 1f;

		crackFade.StartValue = 1f;
		crackFade.EndValue = 0f;
		crackFade.Length = durata;
		// Input stays locked for the whole fade. With durata 2, the crack fades over 2 s and
		// OnCrackFadeEnd unlocks input after 2 s.
		UDEA.GameKeys.Seti("noinput", 1, "value");
		Invoke("OnCrackFadeEnd", durata);
		crackFade.Play();
	}

	/// <summary>
	/// Unlocks input and hides the crack sprite once its fade has run.
	/// </summary>
	void OnCrackFadeEnd()
	{
		UDEA.GameKeys.Seti("noinput", 0, "value");
		crackSprite.Hide();
		crackSprite.Disable();
		CancelInvoke("OnCrackFadeEnd");
	}

	/// <summary>
	/// Turns the arm overlay fully off: zero opacity, hidden, disabled and deactivated.
	/// turnBraccioPlayerOn reverses this with a 0→1 fade.
	/// </summary>
	private void setBraccioPlayerOff()
	{
		braccioPlayerDF.Opacity = 0f;
		braccioPlayerDF.IsVisible = false;
		braccioPlayerDF.Disable();
		braccioPlayerDF.enabled = false;
		braccioPlayer.SetActive(false);
	}

	public void turnBraccioPlayerOn()
	{
		braccioPlayer.SetActive(true);
		braccioPlayerDF.enabled = true;
		braccioPlayerDF.Opacity = 0f;
		braccioPlayerDF.Enable();
		braccioPlayerDF.IsVisible = true;
		braccioPlayerTween.StartValue = 0f;
		braccioPlayerTween.EndValue = 1f;
		braccioPlayerTween.Play();
	}

	/// <summary>
	/// Instant off. setMaskCongiuOn is the instant on, used on scene entry; turnMaskCongiuOn and
	/// turnMaskCongiuOff are the faded versions.
	/// </summary>
	private void setMaskCongiuOff()
	{
		maskCongiuOn = false;
		maskCongiuDF.Opacity = 0f;
		maskCongiuDF.IsVisible = false;
		maskCongiuDF.Disable();

		maskCongiuDF.enabled = false;
		maskCongiuObj.SetActive(false);
	}


	private void setMaskCongiuOn()
	{
		maskCongiuObj.SetActive(true);
		maskCongiuDF.enabled = true;
		maskCongiuDF.Enable();
		maskCongiuDF.IsVisible = true;
		maskCongiuDF.Opacity = 1f;
		maskCongiuOn = true;
	}


	private void turnMaskCongiuOn()
	{
		maskCongiuObj.SetActive(true);
		maskCongiuDF.enabled = true;
		maskCongiuDF.Opacity = 0f;
		maskCongiuDF.Enable();
		maskCongiuDF.IsVisible = true;
		maskCongiuTween.StartValue = 0f;
		maskCongiuTween.EndValue = 1f;
		maskCongiuTween.Play();
	}

	/// <summary>
	/// Fades the mask from 1 to 0; OnMaskCongiuTweenComplete finishes the switch-off when the tween
	/// ends.
	/// </summary>
	private void turnMaskCongiuOff()
	{
		maskCongiuDF.Opacity = 1f;
		maskCongiuTween.StartValue = 1f;
		maskCongiuTween.EndValue = 0f;
		maskCongiuTween.Play();
		CancelInvoke("turnMaskCongiuOff");
	}

	/// <summary>
	/// The tween's EndValue tells the direction. maskCongiuOn becomes true only when a fade-in
	/// ends, and a fade-out ends in setMaskCongiuOff.
	/// </summary>
	public void OnMaskCongiuTweenComplete()
	{
		if(maskCongiuTween.EndValue == 1f)
		{
			maskCongiuOn = true;
		}else{
			setMaskCongiuOff();
		}
	}

	public void OnSkipButton(dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);

		// Raises skipEvent with null arguments for whatever is subscribed.
		if(skipEvent != null)
		{
			skipEvent.Invoke(null, null);
		}
	}

	/// <summary>
	/// A fade-in shows the button but enables it only when the fade ends. A fade-out leaves it
	/// clickable until OnSkipBtnFadeComplete hides it.
	/// </summary>
	public void skipButtonStatus(bool op)
	{
		if(op)
		{
			skipBtn.Opacity = 0f;
			skipBtn.Show();
			skipBtnTwn.StartValue = 0f;
			skipBtnTwn.EndValue = 1f;
			skipBtnTwn.Play();
		}else{
			skipBtn.Opacity = 1f;
			skipBtnTwn.StartValue = 1f;
			skipBtnTwn.EndValue = 0f;
			skipBtnTwn.Play();
		}
	}





	public void OnSkipBtnFadeComplete()
	{
		if(skipBtnTwn.EndValue == 1f)
		{
			skipBtn.Opacity = 1f;
			skipBtn.Enable();
		}else{
			skipBtn.Opacity = 0f;
			skipBtn.Disable();
			skipBtn.Hide();
		}
	}

	// EVENTI INPUT
	// NUOVO CALCOLO SIZE COMB
	public void combRefresh(bool spz = false)
	{
		int ik = 0;
		int slots = -1;
		bool tuttiPieni = true;

		for(ik = combSlots.Length - 1; ik >= 0; ik --)
		{
			if(combSlots[ik].droppedSlot != null)
			{	
				slots = ik+1;
				break;
			}
		}

		if(slots == -1) //EMPTY CMB
		{
			slots = 0;
		}

		// With spz set, when every slot up to the last one is filled and there is room, one empty
		// slot is added for the next drop. For example, slots 0 and 1 filled out of 4 gives 2,
		// then 3.
		if(spz == true)
		{
			if(slots >= 1)
			{
				//SLOT PIENI?
				if(slots < combSlots.Length)
				{
					for(ik = 0; ik < slots; ik++)
					{
						if(combSlots[ik].droppedSlot == null)
						{
							tuttiPieni = false;
						}
					}
					if(tuttiPieni == true)
					{
						slots++;
					}
				}
			}
		}

		// Starts from the previous target so the resize continues smoothly. Each slot is 62 px,
		// and an empty combiner keeps one slot's width: 0 gives 62, 3 gives 186.
		combSize.StartValue = combSize.EndValue;
		combSize.EndValue = new Vector2(slots*62f + ((slots == 0) ? 62f : 0f), combSize.EndValue.y);
		// Buttons are decided by the number of filled slots, not by the highest one.
		slots = 0;

		for(ik = 0; ik < combSlots.Length; ik ++)
		{
			if(combSlots[ik].droppedSlot != null)
			{	slots ++;
			}
		}


		if(slots >= 2)
		{cmbbtn.Hide();
			cmbbtn.Disable();
			cmbactbtn.Show();
			cmbactbtn.Enable();
		}else{
			cmbbtn.Show();
			cmbbtn.Enable();
			cmbactbtn.Hide();
			cmbactbtn.Disable();
		}
		if(slots >= 1)
		{invbtn.Disable();
		}else{invbtn.Enable();}

		
		combSize.Play();

	}








	/// <summary>
	/// Empties every slot, resizes, plays effects, and puts the result id straight into the
	/// inventory. A non-empty direct id means itemTake never reads the null entity. cmbGo then
	/// toggles the combiner.
	/// </summary>
	public void combDone(string id)
	{
		for(int j =0; j < combSlots.Length; j++)
		{
			combSlots[j].purge();
		}
		
		combRefresh();
		
		cmbGlow.Play();
		combDoneSound.slPlay();

		itemTake(null, Input.mousePosition, sC.cameraMain.GetComponent<sC>().scenaBase.position, id);
		cmbGo();
	}

	public void combBackAll()
	{
		StartCoroutine("doCombBackAll");
	}

	/// <summary>
	/// Sends items back one slot at a time, 0.1 s and a frame apart, then resizes the combiner.
	/// </summary>
	IEnumerator doCombBackAll()
	{
		for(int j =0; j < combSlots.Length; j++)
		{
			combSlots[j].backMe();
			yield return new WaitForSeconds(0.1f);
			yield return new WaitForEndOfFrame();
		}
		
		combRefresh();
		StopCoroutine("doCombBackAll");
	}

	/// <summary>
	/// Swaps start and end so the next Play slides the task list the other way; the map button
	/// stays disabled while it moves.
	/// </summary>
	private void OnListBoxTweenEnd()
	{
		Vector3 temppos = taskListTween.EndValue;
		taskListTween.EndValue = taskListTween.StartValue; 
		taskListTween.StartValue = temppos;
		mapBtn.Enable();
		taskListOpen = !taskListOpen;
	}

	public void OnMapButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		guiOps = true;
		sparkTask.Stop();
		doTaskListMove();
	}

	private void doTaskListMove()
	{
		invSound.slPlay(0.9f, 1.1f);
		mapBtn.Disable();
		taskListTween.Play();
	}

	/// <summary>
	/// Closes the list only when it is open and not already moving.
	/// </summary>
	public void closeTaskList()
	{
		if(taskListOpen && mapBtn.IsEnabled)
		{
			doTaskListMove();
		}
	}

	private void showTaskNotify()
	{
		taskNotifyTxt.gameObject.SetActive(true);
		taskNotifyTxt.Enable();
		taskNotifyTxt.Show();
		taskNotifyTxt.Opacity = 0f;

		backTaskNotif.gameObject.SetActive(true);
		backTaskNotif.Enable();
		backTaskNotif.Show();
		backTaskNotif.Opacity = 0f;
		// The background is 2.5 times the text width and starts transparent; backTaskNotifOpacity
		// keeps it at half the text's opacity.
		backTaskNotif.Width = taskNotifyTxt.Width * 2.5f;
		
		if(taskNotMode)
		{
			cupTexture.Hide();
			sparkTask.Play();
		}else{
			cupTexture.Show();
		}

		// Title and sound depend on whether a task was added or removed.
		taskNotifTitle.Text = (taskNotMode) ? babel.trd("l000602") : babel.trd("l000603");
		taskNotifyTxt.Text = taskNotTxt;

		if(taskNotMode)
		{
			taskInSound.slPlay();
		}else{
			taskOutSound.slPlay();
		}

		taskNotifyTween.Play();
		// AutoSize is switched off 0.1 s later, so the label keeps the size it measured from the
		// new text; hideTaskNotify switches it back on.
		Invoke("voglioVedereSeHoragione", 0.1f);
		InvokeRepeating("backTaskNotifOpacity", 0f, 0.01f);
		// Cancels every other pending notification. Several task changes in quick succession
		// therefore show one notification, with the last text and mode set.
		CancelInvoke("showTaskNotify");
	}

	private void voglioVedereSeHoragione()
	{
		taskNotifyTxt.AutoSize = false;
		CancelInvoke("voglioVedereSeHoragione");
	}

	private void backTaskNotifOpacity()
	{
		backTaskNotif.Opacity = taskNotifyTxt.Opacity * 0.5f;
	}

	/// <summary>
	/// Acts only while the notification tween is running: stops it and fades out by hand.
	/// </summary>
	public void forceCloseTaskNotify()
	{
		CancelInvoke("backTaskNotifOpacity");

		if(taskNotifyTween.IsPlaying)
		{
			taskNotifyTween.Stop();
			StartCoroutine("doForceCloseTaskNotify");
		}
	}

	IEnumerator doForceCloseTaskNotify()
	{
		float t = 0f;
		// t grows by twice the frame time, so the fade lasts about half a second.
		while(t <= 1f)
		{
			taskNotifyTxt.Opacity = Mathf.Lerp(1f, 0f, t);
			backTaskNotif.Opacity = taskNotifyTxt.Opacity * 0.5f;
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime * 2f;
		}
		hideTaskNotify();
		StopCoroutine("doForceCloseTaskNotify");
		CancelInvoke("backTaskNotifOpacity");
	}

	/// <summary>
	/// Also the completion handler of taskNotifyTween, so the notification is torn down when its
	/// tween ends.
	/// </summary>
	private void hideTaskNotify()
	{
		CancelInvoke("backTaskNotifOpacity");
		taskNotifyTxt.Opacity = 0f;
		taskNotifyTxt.Hide();
		taskNotifyTxt.AutoSize = true;
		taskNotifyTxt.Disable();
		taskNotifyTxt.gameObject.SetActive(false);
		backTaskNotif.Opacity = 0f;
		backTaskNotif.Hide();
		backTaskNotif.Disable();
		backTaskNotif.gameObject.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the list from the saved "taskelems" text with stato false, so nothing is rewritten
	/// or announced.
	/// </summary>
	public void prepareTaskList()
	{
		string[] oldtask = UDEA.GameKeys.Value("taskelems", "value").Trim().Split(new char[]{',',' '},StringSplitOptions.RemoveEmptyEntries);
		foreach(string tas in oldtask)
		{
			addToTaskList(tas.Trim(), false);
		}
	}

	private void addToTaskList(string nome, bool stato = true)
	{
		if(taskList.Contains(nome) == false)
		{
			// The first task can enter only once, even after being removed.
			if(nome == "task_incontranonno")
			{
				if(firstTask)
				{
					return;
				}
				firstTask = true;
			}

			taskList.Add(nome);
			if(stato)
			{
				// Rebuilds the comma list in order: ["a","b"] becomes "a,b".
				string vv = string.Empty;
				//APPENDI VALORE A NOME
				
				for(int gg = 0; gg < taskList.Count -1; gg++)
				{
					vv += taskList[gg]+",";
				}
				
				vv += taskList[taskList.Count-1];
				
				UDEA.GameKeys.Set("taskelems", vv, "value");
				// The notification appears after the task's "dly" delay.
				showTaskEvent(nome, true);
			}
			refreshTaskNotes();

		}//IN CASO DI DOPPIO INGRESSO NON FARE NIENTE!
	}

	private void removeFromTaskList(string nome)
	{
		if(taskList.Contains(nome) == false)
		{
			return;
		}//IN CASO NON SIA PRESENTE E QUINDI NON ESISTENTE ESCI

		taskList.Remove(nome);

		// An empty list is stored as an empty string.
		string vv = string.Empty;
		if(taskList.Count > 0)
		{
			//APPENDI VALORE A NOME			
			for(int gg = 0; gg < taskList.Count -1; gg++)
			{
				vv += taskList[gg]+",";
			}			
			vv += taskList[taskList.Count-1];
		}

		UDEA.GameKeys.Set("taskelems", vv, "value");
		showTaskEvent(nome, false);
		refreshTaskNotes();
	}

	private void showTaskEvent(string nome, bool cosa)
	{
		taskNotTxt = babel.trd(UDEA.GameKeys.Value(nome, "desc"));
		taskNotMode = cosa;
		Invoke("showTaskNotify", UDEA.GameKeys.Valuef(nome, "dly"));
	}

	/// <summary>
	/// Lists the newest task first. A literal backslash-n in a description becomes a space, and an
	/// empty list shows a run of spaces instead of empty text.
	/// </summary>
	private void refreshTaskNotes()
	{
		taskListTitle.Text = babel.trd("l000604");
		taskListElenco.Text = string.Empty;
		for(int z = (taskList.Count -1); z >= 0; z--)
		{
			taskListElenco.Text += "- ";
			taskListElenco.Text += babel.trd(UDEA.GameKeys.Value(taskList[z], "desc")).Replace("\\n", " ");
			if(z > 0)
			{
				taskListElenco.Text += "\n";
			}
		}

		if(taskList.Count == 0)
		{	
			taskListElenco.Text = "                                                       ";
		}



	}

	/// <summary>
	/// Restores pages from "diaryelems"; each entry is trimmed and addToDiary skips repeats.
	/// </summary>
	public void prepareDiary()
	{
		string[] oldpage = UDEA.GameKeys.Value("diaryelems", "value").Split(new char[]{','});
		foreach(string pag in oldpage)
		{
			addToDiary(pag.Trim(), false);
		}
	}

	public void addToDiary(string val, bool gstate = true)
	{
		if(diaryList.Contains(val) == false)
		{
			diaryList.Add(val);
			// A new page is appended to the saved key. If no diary animation is running, the diary
			// auto-opens with the pen in notification mode 1.
			if(gstate == true)
			{
				UDEA.GameKeys.Set("diaryelems", UDEA.GameKeys.Value("diaryelems", "value")+","+val,"value");
				if(diaryNewNote.isPlaying == false)
				{
					diaryNewNote.slPlay();
				}
				if(diaryIn.IsPlaying == false && penIn.IsPlaying == false)
				{
					//OPEN AND STUFF
					diaryNotif = 1;
					guiOps = true;
					diaryIn.Play();
					penIn.Play();
				}
			}
		}//IN CASO UNA SCENA ABBIA PAGINE CONDIVISE

	}

	/// <summary>
	/// Pages other than "blank" are language-specific: page p becomes "diario/" + sys language +
	/// "_" + p, while "blank" stays shared.
	/// </summary>
	private string diaryLang(string val)
	{
		string ret;

		if(val != "blank")
		{
			ret = "diario"+"/"+sC.sysLang+"_"+val;
		}else{
			ret = "diario"+"/"+val;
		}
		
		return ret;
	}

	private void showDiaryPages()
	{
		// Unloads the previous page textures before loading new ones, so old pages do not stay in
		// memory.
		Resources.UnloadAsset(diaryPagA.Texture);
		Resources.UnloadAsset(diaryPagB.Texture);
		diaryPagA.Texture = null;
		diaryPagB.Texture = null;

		// poz is the even index of the left page. poz 0 uses the dPagA body, any other uses dPagB.
		// With 5 pages and poz 4, the left shows page 4 and the right is empty.
		int poz = UDEA.GameKeys.Valuei("diaryelems", "poz");
		if(poz == 0)
		{
			diaryBody.Texture = dPagA;
		}else{
			diaryBody.Texture = dPagB;
		}

		diaryPagA.Texture = Resources.Load(diaryLang(diaryList[poz])) as Texture2D;
		poz++;
		if(poz < diaryList.Count)
		{
			diaryPagB.Texture = Resources.Load(diaryLang(diaryList[poz])) as Texture2D;
		}else{
			diaryPagB.Texture = null;
		}
	}

	public void OnDiaryNext (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		int val = UDEA.GameKeys.Valuei("diaryelems", "poz");
		// Turns forward only if a left page exists there: with 5 pages, poz 2 goes to 4, but poz 4
		// stays, since 6 is not below 5.
		if(val+2 < diaryList.Count)
		{
			val += 2;
			UDEA.GameKeys.Seti("diaryelems", val, "poz");
			diaryOps();
		}
	}
	
	public void OnDiaryPrev (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		int val = UDEA.GameKeys.Valuei("diaryelems", "poz");
		if(val-2 >= 0)
		{
			val -= 2;
			UDEA.GameKeys.Seti("diaryelems", val, "poz");
			diaryOps();
		}
	}

	private void diaryOps()
	{
		diaryPageTurn.slPlay(0.9f, 1.1f);
		showDiaryPages();
	}

	public void OnDiaryButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		// The first diary open during the tutorial shows the diary labels; any later open turns
		// off those still showing.
		if(UDEA.GameKeys.Valuei("tutCompleto", "value") == 0 && UDEA.GameKeys.Valuei("diaryfirsttime", "value") == 0)
		{
			UDEA.GameKeys.Seti("diaryfirsttime", 1, "value");

			foreach(autoLabel tg in tutDiario)
			{
				tg.setOn(false);
			}
		}else{
			foreach(autoLabel tg in tutDiario)
			{
				if(tg.status == true)
				{			
					tg.setOff();
				}
			}
		}

		guiOps = true; 
		if(diaryIn.IsPlaying == false && penIn.IsPlaying == false)
		{


			if(spark.isPlaying)
			{spark.Stop();}

			// diaryIn plays in its current Direction, and diaryEnded flips it, so each press
			// alternates open and close.
			diaryIn.Play();
			
			if(panDiary.Opacity == 0.0f)
			{
				panDiary.gameObject.SetActive(true);
				panDiary.Enable();
				panDiary.Show();
				// Opening from hidden jumps to the last spread: 5 pages give (4/2)*2 = 4, and 4
				// pages give (3/2)*2 = 2.
				UDEA.GameKeys.Seti("diaryelems", Mathf.FloorToInt((diaryList.Count - 1)/2)*2, "poz");
				showDiaryPages();
			}
			
			diaryOpen.slPlay(0.9f, 1.1f);
			
			diaryTwn.Play();

		}
	}

	public void diaryEnded()
	{	
		// After the open animation, the next close is prepared to fade the panel out over 0.5 s.
		// After a close, the next open is prepared to fade in over 1 s.
		if(diaryIn.Direction == dfSpriteAnimation.PlayDirection.Forward)
		{	
			diaryIn.Direction = dfSpriteAnimation.PlayDirection.Reverse;
			diaryTwn.StartValue = 1f;
			diaryTwn.EndValue = 0f;
			diaryTwn.Length = 0.5f;

			if(diaryNotif == 0)
			{
				guiOps = true;
			}
		}else{
			diaryIn.Direction = dfSpriteAnimation.PlayDirection.Forward;
			diaryTwn.StartValue = 0f;
			diaryTwn.EndValue = 1f;
			diaryTwn.Length = 1f;

			if(diaryNotif == 0)
			{
				guiOps = false;
			}
		}

		// Mode 1 waits 1 s and then closes the auto-opened diary; mode 2 ends the notification and
		// sparkles the diary button.
		if(diaryNotif == 1)
		{
			Invoke("aspettaDiario",1f);
		}

		if(diaryNotif == 2)
		{
			diaryOpen.slStop();
			diaryNotif = 0;
			spark.Play();
			guiOps = false;
		}
		
	}

	/// <summary>
	/// Closes the auto-opened diary with the pen-out animation and moves to mode 2.
	/// </summary>
	private void aspettaDiario()
	{ 
		diaryNotif = 2;
		pennaIn.SpriteName = "penna_in_00";
		diaryOpen.slPlay(0.9f, 1.1f);
		diaryIn.Play();
		penOut.Play();
		penIn.Stop();
	}

	/// <summary>
	/// Completion of diaryTwn: at zero opacity the panel is fully switched off, otherwise it has
	/// just appeared.
	/// </summary>
	public void diaryFade()
	{
		if(panDiary.Opacity == 0.0f)
		{
			panDiary.Hide();
			panDiary.Disable();
			panDiary.gameObject.SetActive(false);
			overlayOps = false;
		}else{
			diaryPageTurn.slPlay(0.9f, 1.1f);
			overlayOps = true;
		}
	}

	public void randomPersistent()
	{
		if(showEnte != null)
		{
			Delegate[] iscritti = showEnte.GetInvocationList();
			// A ring that falls off screen asks again from inside this call; the asks in a row are
			// bounded by the subscriber count, so a scene with every ring off screen stops asking.
			if(iscritti.Length > 0 && chiesti < iscritti.Length)
			{
				int n = UnityEngine.Random.Range(0, iscritti.Length);
				
				int i = 0;
				// Walks the invocation list to the n-th subscriber and calls it with true as the
				// source.
				foreach(GuiControllerEventHandler lo in iscritti)
				{
					if(i == n)
					{
						chiesti++;
						lo(true, null);
						chiesti--;
					}
					i++;
				}
			}
		}
	}

	public void OnOptionsButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		invSound.slPlay(0.9f, 1.1f);
		// Collects the scene's sourceAudio components now; the SFX buttons use this list.
		sAudioInScena = FindObjectsOfType(typeof(sourceAudio)) as sourceAudio[];
		panOptions.Enable();
		panOptions.Show();

		updateAudioValues();
	}

	private void updateAudioValues()
	{
		// Shows both volumes with two decimals, for example 0.70.
		musicVolValue.Text = sC.mM.getMusicVolume().ToString("f2");
		sfxVolValue.Text = UDEA.GameKeys.Valuef("audioSFXvolume", "value").ToString("f2");
	}

	private void updateAudioSources(float val)
	{
		foreach(sourceAudio sc in sAudioInScena)
		{
			sc.setVol(val);
		}
	}

	public void OnMusicVolPlusButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		float tp = sC.mM.getMusicVolume();
		// Volumes move in 0.1 steps, clamped to the 0–1 range.
		tp+=0.1f;
		if(tp >= 1f){tp = 1f;}
		sC.mM.setMusicVolume(tp);

		updateAudioValues();
	}
	
	public void OnMusicVolMinusButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		float tp = sC.mM.getMusicVolume();
		tp-=0.1f;
		if(tp <= 0f){tp = 0f;}
		sC.mM.setMusicVolume(tp);
		
		updateAudioValues();
	}

	public void OnSfxVolPlusButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		float tp = UDEA.GameKeys.Valuef("audioSFXvolume", "value");
		tp+=0.1f;
		if(tp >= 1f){tp = 1f;}
		// SFX volume lives in the "audioSFXvolume" key and is also pushed to every captured audio
		// source.
		UDEA.GameKeys.Setf("audioSFXvolume", tp, "value");

		updateAudioValues();
		updateAudioSources(tp);
	}
	
	public void OnSfxVolMinusButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		float tp = UDEA.GameKeys.Valuef("audioSFXvolume", "value");
		tp-=0.1f;
		if(tp <= 0f){tp = 0f;}
		UDEA.GameKeys.Setf("audioSFXvolume", tp, "value");
		
		updateAudioValues();
		updateAudioSources(tp);
	}
	
	public void OnOptionsOkButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		invSound.slPlay(0.9f, 1.1f);
		// Rewrites the preferences file from scratch with the current values; "options" and
		// "introvista" are written as true.
		saveme.ClearAll();
	    saveme.AddData<float>(sC.mM.getMusicVolume(), "musicvolume");
		saveme.AddData<float>(UDEA.GameKeys.Valuef("audioSFXvolume", "value"), "sfxvolume");
		saveme.AddData<int>(UDEA.GameKeys.Valuei("playtutorial", "value"), "playtutorial");
		saveme.AddData<int>(UDEA.GameKeys.Valuei("difficulty", "value"), "difficulty");
		saveme.AddData<string>(sC.sysLang, "language");
		saveme.AddData<bool>(true, "options");
		saveme.AddData<bool>(true, "introvista");
		saveme.SaveFile(userPrefs, isSavemeEncrypted);

		panOptions.Hide();
		panOptions.Disable();
	}

	public void OnHelpButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		//divisione in due casistiche hotspot e normali

		guiOps = true;
		// Ordinary scenes show a text hint. Hotspot scenes highlight entities instead and start
		// the cooldown; the text branch does not start it here.
		if(UDEA.GameKeys.isStringEmpty(level, "ho"))
		{
			//CODICE PER IL TESTO
			Hint hint = HelpManager.GetHint();
			if(hint != null)
			{
				// A hint for this scene, or one with no location, shows its on-location message;
				// otherwise the wrong-location message or a fixed fallback text.
				if(hint.location == Application.loadedLevelName || hint.location == string.Empty)
				{
					if(hint.onLocationMessage != string.Empty)
					{
						ttx.showText(hint.onLocationMessage, "invback_faded");
					}
				}else{
					if(hint.onWrongLocationMessage != string.Empty)
					{
						ttx.showText(hint.onWrongLocationMessage, "invback_faded");
					}else{
						ttx.showText("** Altra location **", "invback_faded");
					}
				}
			}else{
				return;
			}
			//CODICE PER IL TESTO--FINE
		}else{
			
			//HOTSPOT ALTERNATIVO
			List<hhelp> tmpH = new List<hhelp>();
			ente[] tmpE = new ente[2];
			
			//SCENE HOTSPOT
			string[] coppieHlp = UDEA.GameKeys.Value(level, "hlp").Split(new char[]{',', ' '}, StringSplitOptions.RemoveEmptyEntries);
			foreach(string scn in coppieHlp)
			{
				string[] coppia = scn.Split(new char[]{'>',' '}, StringSplitOptions.RemoveEmptyEntries);
				if(coppia.Length == 2)
				{
					if(UDEA.GameKeys.Valuei(coppia[0], "value") == 1 && UDEA.GameKeys.Valuei(coppia[1], "value") == 1)
					{
						foreach(ente enteDa in sC.enti)
						{
							if(enteDa.id == coppia[0])
							{
								tmpE[0] = enteDa;
								break;
							}
						}
						
						foreach(ente enteA in sC.enti)
						{
							if(enteA.id == coppia[1])
							{
								tmpE[1] = enteA;
								break;
							}
						}
						
						tmpH.Add(hhelp.Create(tmpE[0], tmpE[1]));
					}
				}else if(coppia.Length == 1){
					if(UDEA.GameKeys.Valuei(coppia[0], "value") == 1)
					{
						foreach(ente enteDa in sC.enti)
						{
							if(enteDa.id == coppia[0])
							{
								tmpE[0] = enteDa;
								break;
							}
						}
						tmpH.Add(hhelp.Create(tmpE[0],null));
					}
				}
				
			}
			//PER OGNI SCENA STANDALONE
			foreach(ente standalone in sC.enti)
			{
				if(standalone.tipo == dt.tp.standalone)
				{
					if(UDEA.GameKeys.Valuei(standalone.id, "value") == 1)
					{
						tmpH.Add(hhelp.Create(standalone, null));
					}
				}
			}
			
			//SCEGLI A RANDOM
			int scelto = UnityEngine.Random.Range(0, tmpH.Count);	
			
			if(tmpH.Count > 0)
			{
				helpCooldownStart();
				if(tmpH[scelto].To != null)
				{
					ente.standOutFromTo(tmpH[scelto].From, tmpH[scelto].To);
				}else{
					tmpH[scelto].From.standOut();
				}
			}
			
			tmpH = null;
			tmpE = null;
			coppieHlp = null;
			
			//END HOTSPOT ALTERNATIVO
		}
	}

	public void playHelpSound()
	{
		helpCoolSound.slPlay();
	}

	/// <summary>
	/// Does nothing when the difficulty has no positive cooldown. The completion call comes 0.1 s
	/// after the tween's length.
	/// </summary>
	public void helpCooldownStart()
	{
		//SOLO SE HELP CON QUESTA DIFFICOLTà (SE VALORE > 0)!!!
		cmlData dif = UDEA.GameKeys.GetFirstNodeOfType("difficulty");
		float diffcool = dif.Float("helpcooldown_"+dif.String("value"));

		if(diffcool <= 0)
		{
			return;
		}

		helpBtn.Disable();
		helpCooldown.Stop();
		helpCooldown.Reset();
		helpCooldown.Length = diffcool;
		Invoke("helpCooldownComplete",diffcool+0.1f);
		helpCooldown.Play();
	}

	public void helpCooldownComplete()
	{
		sparkhelp.Play();
		helpCoolComplete.slPlay();

		// The help button comes back only if input is not locked at that moment.
		if(!sC.noInput)
		{
			helpBtn.Enable();
		}
		helpCooldown.Stop();
		helpCooldown.Reset();

		CancelInvoke("helpCooldownComplete");
	}

	public void OnPanelMenu (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		guiOps = true;
	}

	public void OnMenuButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		invSound.slPlay(0.9f, 1.1f);
		// Opens only from closed, locks game input and sets sC.gameRunning; OnResumeButton
		// reverses both.
		if(menuOpen == false)
		{
			menuPanel.gameObject.SetActive(true);
			menuOpen = true;
			sC.gameRunning = true;
			menuIn.StartValue = 0f;
			menuIn.EndValue = 1f;
			menuIn.Play();

			UDEA.GameKeys.Seti("noinput", 1, "value");
		}
	}

	/// <summary>
	/// Before saving, open firestarter entities are closed, limbo items are returned to the
	/// inventory and the minigame state is recorded. The scene to resume in is stored as
	/// "startscena".
	/// </summary>
	private void saveData()
	{
		//RESETTO TOUCH SU VIDEO
		foreach(ente en in sC.enti)
		{
			if(en.tipo == dt.tp.firestarter)
			{
				if(UDEA.GameKeys.Valuei(en.id, "value") == 1)
				{
					en.quickCloseDown();	
				}
			}
		}
		//RESETTO TOUCH SU VIDEO--FINE

		checkLimbo();

		checkForMinigames();
		UDEA.GameKeys.Set("startscena", Application.loadedLevelName, "value");

		//ENCRYPTED CODE SAVE-SAVEME

		saveme.ClearAll();
		// The save holds four entries: version, the full key state and the two serialized lists.
		saveme.AddData<int>(versio, "version");
		saveme.AddData<string>(UDEA.GameKeys.ToString(false), "gamestate");
		saveme.AddData<string>(aK.Actions.ToString(true), "actionlist");
		saveme.AddData<string>(CMB.Combiner.ToString(true), "combinerlist");
		saveme.SaveFile(fileName, isSavemeEncrypted);
		//ENCRYPTED CODE SAVE-SAVEME--FINE
	}

	public void OnExitButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);

		saveData();
		Application.Quit();
	}

	/// <summary>
	/// Opens bigFishlink when the survey flag is set, and clears all PlayerPrefs on every quit.
	/// </summary>
	void OnApplicationQuit()
	{
		if(surveyBigFish)
		{
			Application.OpenURL(bigFishlink);
		}
		PlayerPrefs.DeleteAll();
	}

	public void OnExitButtonNoSave (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		Application.Quit();
	}

	public void OnSaveButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		// Resume is disabled while saving, so the menu cannot close mid-save.
		resumeBtn.Disable();
		saveBtn.Focus();

		saveData();

		saveBtn.Unfocus();
		resumeBtn.Enable();
	}

	public void OnResumeButton (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		buttonSound.slPlay(0.9f, 1.1f);
		invSound.slPlay(0.9f, 1.1f);
		guiOps = true;

		if(menuOpen == true)
		{
			menuOpen = false;
			sC.gameRunning = false;
			menuIn.StartValue = 1f;
			menuIn.EndValue = 0f;
			menuIn.Play();

			UDEA.GameKeys.Seti("noinput", 0, "value");
		}
	}

	/// <summary>
	/// After the fade-out, with the menu marked closed, the panel is deactivated; after a fade-in
	/// nothing changes.
	/// </summary>
	public void onMenuCompleted()
	{
		//if end is 0 --> hide e reset, if 1 keep on;
		if(menuOpen == false)
		{
			menuPanel.Opacity = 0.0f;
			menuPanel.gameObject.SetActive(false);
		}

	}

	public void OnBackBtnClicked (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		// Ignores repeated clicks until goScena clears the block in the next scene.
		if(backblock)
		{
			return;
		}
		backblock = true;
		buttonSound.slPlay(0.9f, 1.1f);
		clockSound.slStop();
		guiOps = true;
		if(Application.loadedLevelName != UDEA.GameKeys.Value("noback", "value"))
		{
			// Day (1) uses the scene's "destd" and night uses "destn". Scenes with "3dg" = 1 go
			// through the tunnel; the rest go through "vuota" with "vuotadest".
			if(UDEA.GameKeys.Valuei("daystate", "value") == 1)
			{
				UDEA.GameKeys.Set("tunneldest", UDEA.GameKeys.Value(Application.loadedLevelName, "destd"), "value");
				if(UDEA.GameKeys.Valuei(Application.loadedLevelName, "3dg") == 1){
					load("tunnel");
				}else{
					UDEA.GameKeys.Set("vuotadest", UDEA.GameKeys.Value(Application.loadedLevelName, "destd"), "value");
					load("vuota");
				}
			}else{//NIGHTTTT!!!!
				UDEA.GameKeys.Set("tunneldest", UDEA.GameKeys.Value(Application.loadedLevelName, "destn"), "value");
				if(UDEA.GameKeys.Valuei(Application.loadedLevelName, "3dg") == 1){
					load("tunnel");
				}else{
					UDEA.GameKeys.Set("vuotadest", UDEA.GameKeys.Value(Application.loadedLevelName, "destn"), "value");
					load("vuota");
				}
			}
		}

	}

	public void OnInvClick (dfControl control, dfMouseEventArgs mouseEvent)
	{
		buttonSound.slPlay(0.9f, 1.1f);
		guiOps = true;
		// The combiner is closed before the inventory toggles.
		if(cmbOpen == true)
		{
			cmbGo();
		}
		invGo();
	}

	public void OnCmbClick (dfControl control, dfMouseEventArgs mouseEvent)
	{
		buttonSound.slPlay(0.9f, 1.1f);
		guiOps = true;
		// The combiner only opens alongside the inventory, so the inventory is opened first when
		// needed.
		if(invOpen == false)
		{
			invGo();	
		}
		cmbGo();
	}

	public void OpenInventory()
	{
		if(invOpen == false)
		{ 
				invGo();
		}
	}

	public void CloseInventory()
	{
		if(invOpen == true)
		{ 
			invGo();
		}
	}

	public void OpenCombiner()
	{
		if(cmbOpen == false)
		{ 
			cmbGo();
		}
	}

	public void OnCmbActClick (dfControl control, dfMouseEventArgs mouseEvent)
	{
		buttonSound.slPlay(0.9f, 1.1f);
		guiOps = true;
		CMB.doCombineAll();

	}

	public void OnClockBtnClicked (dfControl control, dfMouseEventArgs mouseEvent)
	{
		buttonSound.slPlay(0.9f, 1.1f);
		guiOps = true;
		// The clock works only with the lantern lit. It flips day and night, rewrites daystate and
		// the lantern icon, then reloads through "vuota" to the scene's clock destination.
		if(UDEA.GameKeys.Valuei("lanterna_accesa", "value") == 0)
		{
			//qua segnale
			ttx.showText(babel.trd("l000034"), "invback_faded");

		}else{
			clockSound.slPlay();
			if(!UDEA.GameKeys.isStringEmpty(level, "clock"))
			{
				//GESTIONE STATU						IMPORTANTE
				if(statu != null)
				{
					if(statu.SpriteName == "day"){
						statu.SpriteName = "night";
						UDEA.GameKeys.Seti("daystate", 0, "value");
						UDEA.GameKeys.Set("lanterna_accesa", "icona_lanterna_accesa", "icon");
					}else{
						statu.SpriteName = "day";
						UDEA.GameKeys.Seti("daystate", 1, "value");
						UDEA.GameKeys.Set("lanterna_accesa", "icona_lanterna_spenta", "icon");
					}
				}
				//IMPORTANTE FINE
				UDEA.GameKeys.Set("vuotadest", UDEA.GameKeys.Value(level, "clock"), "value");
				load("vuota");
			}
		}
	}

	public void invScrollSts(bool sts)
	{
		scrlSx.enabled = sts;
		scrlDx.enabled = sts;
	}

	public void OnInvScrSxClick (dfControl control, dfMouseEventArgs mouseEvent)
	{
		buttonSound.slPlay(0.9f, 1.1f);
		guiOps = true;
		// One click scrolls by 63 px.
		StartCoroutine("doScrollInv", invScrl.ScrollPosition - new Vector2(63f, 0f));
	}

	public void OnInvScrDxClick (dfControl control, dfMouseEventArgs mouseEvent)
	{
		buttonSound.slPlay(0.9f, 1.1f);
		guiOps = true;
		StartCoroutine("doScrollInv", invScrl.ScrollPosition + new Vector2(63f, 0f));
	}

	public void invScrollToPos(int val)
	{
		guiOps = true;

		// Centres slot val: a 630 px strip holds 630/63/2 = 5, so val 8 scrolls to (8−5)×63 = 189.
		int res = (val - ((int)invScrl.Size.x/63/2))*63;

		StartCoroutine("doScrollInv", new Vector2(res, 0f));
	}

	IEnumerator doScrollInv(Vector2 val)
	{
		float t = 0f;
		float apos = invScrl.ScrollPosition.x;
		// t grows five times the frame time, so a scroll lasts about 0.2 s and ends exactly on the
		// target.
		while(t <= 1f)
		{
				invScrl.ScrollPosition = new Vector2(Mathf.Lerp(apos, val.x, t),0);
				yield return new WaitForEndOfFrame();
				t += Time.deltaTime*5f;
		}
			invScrl.ScrollPosition = new Vector2(val.x,0);
		StopCoroutine("doScrollInv");
	}

	// METODI GRAFICI/ANIMAZIONI

	private void invGo()
	{
		invSound.slPlay(0.9f, 1.1f);
		invOpen = !invOpen;
		// The button stays disabled until OnInvInComplete, so a toggle cannot start while the
		// slide is running.
		invbtn.enabled = false;
		//close zoom window

		if(zoomedSlot != null && zoomedSlot.zoomed == true)
		{
			zoomedSlot.startZoomOp();
		}

		// tutGruppo01 must hold at least two labels; the second one is dismissed when the
		// inventory toggles.
		if(tutGruppo01[1].gameObject.activeInHierarchy == true)
		{
			tutGruppo01[1].setOff(); //metodo spegni
		}

		invIn.Play();
		
	}

	private void cmbGo()
	{
		invSound.slPlay(0.9f, 1.1f);

		cmbOpen = !cmbOpen;
		cmbbtn.enabled = false;
		// Every toggle sends items in the combiner back to the inventory.
		for(int j =0; j < combSlots.Length; j++)
		{
			combSlots[j].backMe();
		}

		if(tutGruppo02[0].gameObject.activeInHierarchy == true)
		{
			tutGruppo02[0].setOff(); //metodo spegni
		}

		cmbIn.Play();
		
	}

	/// <summary>
	/// Swaps the tween ends so the next Play reverses the slide, and re-enables the button.
	/// </summary>
	public void OnInvInComplete()
	{
		tempPos = invIn.StartValue;
		invIn.StartValue = invIn.EndValue;
		invIn.EndValue = tempPos;
		invbtn.enabled = true;

	}

	public void OnCmbInComplete()
	{
		tempPos2 = cmbIn.StartValue;
		cmbIn.StartValue = cmbIn.EndValue;
		cmbIn.EndValue = tempPos2;
		cmbbtn.enabled = true;

	}

	public void action(ente enteObj)
	{
	}


	/// <summary>
	/// Zooms toward focus and fades out. level is set first, so OnEndFade loads it.
	/// </summary>
	public void finalLoad(string val, Vector3 focus)
	{
		tempSC = sC.screenController;

		tempSC.inputPos = focus;
		level = val;
		//zoom della scena
		StartCoroutine("zoomScenaFinal");
	}

	IEnumerator zoomScenaFinal()
	{
		tempSC.oldInputPos = tempSC.scenaBase.position;
		bool lanciato = false;
		
		// Grows 0.5 per second. Offsetting the scene by inputPos × (scale − base) keeps the focus
		// point fixed while zooming.
		while(tempSC.currentSceneScale < tempSC.maxscale)
		{
			tempSC.currentSceneScale +=  0.5f*Time.deltaTime;
			tempSC.currentSceneScale = Mathf.Clamp(tempSC.currentSceneScale, tempSC.scenaScale, tempSC.maxscale);
			if(tempSC.scenaBase != null)
			{
				tempSC.scenaBase.localScale = tempSC.currentSceneScale*Vector3.one;
			}
			tempSC.spostScena((tempSC.oldInputPos) - (tempSC.inputPos*(tempSC.currentSceneScale - tempSC.scenaScale)));

			if(lanciato == false)
			{
				// The fade starts once scale reaches 85% of maxscale: with maxscale 2, at 1.7.
				if((tempSC.currentSceneScale/tempSC.maxscale) >= 0.85f)
				{
					lanciato = true;
					black.Length = 1.5f;
					black.StartValue = 0f;
					black.EndValue = 1f;
					ttx.goAway();
					
					if(AbbandonaScena != null)
					{
						AbbandonaScena(null, null);
					}
					otherSlotDezoom(null);

					bigBlack.BringToFront();
					black.Play();
				}
			}

			yield return new WaitForEndOfFrame();
		}

		StopCoroutine("zoomScenaFinal");
	}

	public void load(string val, sC scrCtrl = null) {
		// With a screen controller the scene also zooms and the fade lasts 1.5 s; otherwise it is
		// a plain 0.25 s fade.
		if(scrCtrl != null)
		{
			tempSC = scrCtrl;
			black.Length = 1.5f; //animazione velocizzata
			StartCoroutine("zoomScena");
		}else{
			black.Length = 0.25f;
		}

		level = val;
		black.StartValue = 0f;
		black.EndValue = 1f;
		ttx.goAway();

		if(AbbandonaScena != null)
		{
			AbbandonaScena(null, null);
		}

		otherSlotDezoom(null);
		
		if(sStep && sStep.isPlaying == false)
		{
			sStep.slPlay();
		}

		bigBlack.BringToFront();
		black.Play();
		// Frees assets no longer referenced, while the fade runs.
		Resources.UnloadUnusedAssets();
	}

	IEnumerator zoomScena()
	{
		tempSC.oldInputPos = tempSC.scenaBase.position;
		// Zooms toward where the last gesture started, at 1.4 per second.
		tempSC.inputPos = tempSC.scrToWptn(tempSC.lastGesture.StartPosition);

		while(tempSC.currentSceneScale < tempSC.maxscale)
		{
			tempSC.currentSceneScale +=  1.4f*Time.deltaTime;
			tempSC.currentSceneScale = Mathf.Clamp(tempSC.currentSceneScale, tempSC.scenaScale, tempSC.maxscale);
			tempSC.scenaBase.localScale = tempSC.currentSceneScale*Vector3.one;
			tempSC.spostScena((tempSC.oldInputPos) - (tempSC.inputPos*(tempSC.currentSceneScale - tempSC.scenaScale)));
			
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Both fade directions end here. A level is loaded only when level differs from the loaded
	/// scene, so a finished fade-in loads nothing.
	/// </summary>
	public void OnEndFade()
	{
		StopCoroutine("zoomScena");
		StopCoroutine("zoomScenaFinal");
		if(level != Application.loadedLevelName)
		{
			// Detaches the occluder and resets its sorting order and the active layer before the
			// load.
			sC.occluder.transform.parent = null;
			//RESETTO TOUCH SU VIDEO
			foreach(ente en in sC.enti)
			{
				if(en.tipo == dt.tp.firestarter)
				{
					if(UDEA.GameKeys.Valuei(en.id, "value") == 1)
					{
						en.quickCloseDown();	
					}
				}
			}
			//RESETTO TOUCH SU VIDEO--FINE

			sC.occluder.sortingOrder = -1;
			sC.actLayer = 0; //VALORE LAYER DI DEFAULT!!!

			checkLimbo();
			System.GC.Collect();
			Application.LoadLevel(level);

		}
		
		if(sStep && sStep.isPlaying)
		{
			sStep.slStop();
		}
	}
	
	public void hitemtake(ente ente, Vector2 scrPos)
	{
		// Adds 1 to the target's "value", then flies a marker from the tap point to that target's
		// checklist label.
		string dest = UDEA.GameKeys.Value(ente.id, "dest");
		UDEA.GameKeys.Add(dest, 1f, "value");
		
		int vmax = UDEA.GameKeys.Valuei(dest, "max");
		int vatt = UDEA.GameKeys.Valuei(dest, "value");
		
		
		for(int h = 0; h < hKeys.Length; h++)
		{
			if(hKeys[h] == dest)
			{
				Vector3 da = hList[h].GetManager().RenderCamera.ScreenToWorldPoint(scrPos);
				Vector3 a = hList[h].transform.position;
				pTravel.travel(da, a, this, dest, vatt, vmax, hList[h]);
				break;
			}
		}
	}

	/// <summary>
	/// Updates the label to "name vatt/vmax" with a low bell when max is above 1; reaching max dims
	/// it and lowers hcount. The last entry hides the checklist, sets "&lt;ho type&gt;_completed"
	/// to "1" and disables back until itemTake gets a reward.
	/// </summary>
	public void partBack(string dest, int vatt, int vmax, dfLabel lab){
		lab.Text = babel.trd(UDEA.GameKeys.Value(dest, "name"));
		if(vmax > 1){
			if(bell)
			{
				bell.slPlay(0.85f, 0.85f);
			}
			lab.Text += " "+vatt.ToString()+"/"+vmax.ToString();
		}
		if(vatt == vmax)
		{
			lab.Opacity = 0.25f;
			if(bell)
			{
				bell.slPlay();
			}
			hcount --;
		}
		
		if(hcount == 0)
		{
			hPanel.gameObject.SetActive(false);
			panCentro.gameObject.SetActive(true);
			UDEA.GameKeys.Set(UDEA.GameKeys.Value(level, "ho")+"_completed", "1", "value");
			
			backBtn.Disable();
		}
	}

	public void itemTake(ente ente, Vector2 scrPos, Vector3 scnPos, string direct = "")
	{
		string dest;

		int zzorder = 999;

		// A non-empty direct id skips the entity lookup, so ente may be null in that case.
		if(direct == string.Empty)
		{
			dest = UDEA.GameKeys.Value(ente.id, "dest");
		}else{
			dest = direct;
		}

		// The clock goes to the clock button instead of an inventory slot.
		if(dest == "orologio_completo")
		{
			clockBtnIn.TweenCompleted += clockTaken;
			takeClock();
			return;
		}
		
		List<string> horewards = UDEA.GameKeys.Value("horewards", "value").Split(new char[]{',',' '},StringSplitOptions.RemoveEmptyEntries).ToList();
		// Items listed in "horewards" re-enable the back button that partBack disabled.
		if(horewards.Contains(dest))
		{
			backBtn.Enable();
		}
		horewards.Clear();
		horewards = null;

		// Coins add to "monetecollected" and replace the existing coin slot with the new one
		// created below.
		if(dest == "monetagame")
		{
			UDEA.GameKeys.Add("monetecollected", 1f, "value");
			slotRemove("monetagame");
		}

		if(invOpen == false)
		{
			invGo();
		}

		// Marks the item owned and out of limbo, and stores its order: with "inventory" at 3, zord
		// becomes 3 and the count becomes 4.
		UDEA.GameKeys.Seti(dest, 1, "value"); //BASIC
		UDEA.GameKeys.Seti(dest, 0, "limbo"); //BASIC
		UDEA.GameKeys.Seti(dest, UDEA.GameKeys.Valuei("inventory", "value"), "zord"); //HOOPS per limbo
		UDEA.GameKeys.Add("inventory", 1f, "value"); //BASIC
		


		tempSlot = Instantiate(slotBase) as Transform;
		tempSlot.parent = invBase;
		tempSlotD = tempSlot.GetComponent<slot>();
		tempSlotD.id = dest;

		if(dest == "lanterna_accesa")
		{
			lanterna = tempSlotD;
			// New slots go to the end with ZOrder 999, except the lantern, which is placed first.
			zzorder = 0;
		}

		tempSlot.GetComponent<dfPanel>().ZOrder = zzorder;
		tempSlotD.canStart(scrPos, scnPos);
	}

	private void takeClock()
	{
		UDEA.GameKeys.Add("orologio_completo", 1f, "value");
		clockBtn.IsVisible = true;
		clockBtnIn.Play();
		clockBtnInSize.Play();
	}

	/// <summary>
	/// Subscribed in itemTake and removed here, so it runs once per clock pickup.
	/// </summary>
	public void clockTaken()
	{
		if(bell && !bell.isPlaying)
		{bell.slPlay();}

		//BOTTONE DISABILITATO
		clockBtnIn.TweenCompleted -= clockTaken;
		clockBtn.Disable();
	}

	/// <summary>
	/// Rebuilds a slot for an owned item. Saved items keep their zord; limbo items (norm false) use
	/// 100.
	/// </summary>
	public void inventoryCreate(cmlData item, bool norm = true)
	{
		tempSlot = Instantiate(slotBase) as Transform;
		tempSlot.parent = invBase;
		tempSlotD = tempSlot.GetComponent<slot>();
		tempSlotD.id = item.data_type;
		//LIMBO
		if(norm)
		{
			tempSlot.GetComponent<dfPanel>().ZOrder = item.Int("zord");
		}else{
			tempSlot.GetComponent<dfPanel>().ZOrder = 100;
		}
		
		tempSlotD.coldStart();
		UDEA.GameKeys.Add("inventory", 1f, "value"); 
	}
	
	//REMOVE SLOT
	public void slotRemove(string val)
	{
		slot[] allSlots = invScrl.GetComponentsInChildren<slot>();
		foreach(slot sl in allSlots)
		{
			if(sl.id == val)
			{
				sl.taken();
				break;
			}
		}
	}

	void checkLimbo()
	{	//attività di controllo segnalati in limbo
		// Every node marked limbo "1" becomes owned again and gets its slot rebuilt.
		tempCML = UDEA.GameKeys.DataWithField("limbo", "1", true);
	    if(tempCML == null)
	      return;

		foreach(cmlData dato in tempCML)
		{
			UDEA.GameKeys.Set(dato.data_type, "1", "value");
			UDEA.GameKeys.Set(dato.data_type, "0", "limbo");
			inventoryCreate(dato, false); //creazione slot ritorna a zorn sopra varibile quando controlli slot zorn.
		}
	}

	/// <summary>
	/// Closes the previously zoomed slot unless it has the same id as the new one; null closes any
	/// zoomed slot. The argument then becomes the tracked slot.
	/// </summary>
	public void otherSlotDezoom(slot slt)
	{ //SE SIAMO IN UNA SCENA, -/ZOOMED SLOT/- viene aggiornato con il nuovo valore fino a refresh, le scene hanno zoomed a -/NULL/- se tu
		//passi in una scena non hai zoomed e non devi fare niente
		
		if(slt != null)
		{
			if(zoomedSlot != null && zoomedSlot.zoomed == true && zoomedSlot.id != slt.id)
			{
				zoomedSlot.startZoomOp();
			}
		}else{
			if(zoomedSlot != null && zoomedSlot.zoomed == true)
			{
				zoomedSlot.startZoomOp();
			}
		}

		zoomedSlot = slt;
	}
	
	
	/// <summary>
	/// Saves the solvent minigame's picture if that minigame is in the scene, and unlocks
	/// "partenza_grafica" when the walking-stick key is set before the minigame is done.
	/// </summary>
	private void checkForMinigames()
	{
		effettoSolvente miniSolvente_Modellazione = null;
		miniSolvente_Modellazione = FindObjectOfType<effettoSolvente>();
		if(miniSolvente_Modellazione != null)
		{
			miniSolvente_Modellazione.salvaPic();
		}
		
		if(UDEA.GameKeys.Valuei("minigame_animus_completato", "value") == 0)
			if(UDEA.GameKeys.Valuei("bastonedapasseggio_inserito", "value") == 1)
				   {
						UDEA.GameKeys.Seti("partenza_grafica", 1, "value");
				   }
	}
	
	public void playAppear(){
		appearSound.slPlay();
	}
	
	public void playDisappear(){
		disappearSound.slPlay();
	}


	/// <summary>
	/// Must run before any save or load: sets the key, the file extension and the folder.
	/// </summary>
	void savemeSetup()
	{
		saveme.SetKey("REPLACE_WITH_32_CHAR_SAVE_KEY_00"); // 32 character key
		saveme.SetFileExtension(estensioneSave);
		setDataPath();
	}

	private void setDataPath(){
		// On Windows, major version 5 or lower uses the shared application-data folder and newer
		// versions the per-user one; the game folder is created if missing.
		if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor){
			string p = string.Empty;
			if(System.Environment.OSVersion.Version.Major <= 5){
				p = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
			}else{
				p = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
			}
			p+="/Elronix/OccultusMC_survey";
			if(!System.IO.Directory.Exists(p)){
				System.IO.Directory.CreateDirectory(p);
			}
			saveme.SetPath(p+"/");
		}
		else if( Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor )
		{
			saveme.SetPath(Application.dataPath + "/");
		}
		
		// On mobile the save folder is the parent of persistentDataPath, with no trailing slash.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			string path = Application.persistentDataPath;
			path = path.Substring(0, path.LastIndexOf( '/' ) );
			saveme.SetPath(path);
		}
	}

	/// <summary>
	/// Clears the static references and removes every handler that Start added, so a destroyed
	/// controller gets no further callbacks.
	/// </summary>
	void OnDestroy()
	{
		partHere.eliminaTutto();
		partHere2.eliminaTutto();

		gControl = null;
		//destroy event handlers
		//destroy static reference



		combSlots = null;

		invbtn.Click 		-= OnInvClick;
		cmbbtn.Click 		-= OnCmbClick;
		cmbactbtn.Click 	-= OnCmbActClick;
		invIn.TweenCompleted -= OnInvInComplete;
		cmbIn.TweenCompleted -= OnCmbInComplete;
		scrlSx.Click 		-= OnInvScrSxClick;
		scrlDx.Click 		-= OnInvScrDxClick;
		backBtn.Click 		-= OnBackBtnClicked;
		clockBtn.Click 		-= OnClockBtnClicked;
		black.TweenCompleted  -= OnEndFade;
		menuBtn.Click 		-= OnMenuButton;
		helpBtn.Click 		-= OnHelpButton;
		saveBtn.Click 		-= OnSaveButton;
		optionsBtn.Click 	-= OnOptionsButton;
		optionsOkBtn.Click  -= OnOptionsOkButton;
		musicPlusBtn.Click  -= OnMusicVolPlusButton;
		musicMinusBtn.Click -= OnMusicVolMinusButton;
		sfxPlusBtn.Click 	-= OnSfxVolPlusButton;
		sfxMinusBtn.Click 	-= OnSfxVolMinusButton;
		
		diaryBtn.Click 		-= OnDiaryButton;
		diaryBtn2.Click 	-= OnDiaryButton;
		diaryIn.AnimationCompleted -= diaryEnded;
		
		CMLGameKeys.OnKeyEvent 	-= OnKeyEventHappened; //CML WATCH
		
		menuIn.TweenCompleted -= onMenuCompleted;
		exitBtn.Click 		-= OnExitButton;
		exitNoSave.Click 	-= OnExitButtonNoSave;
		resumeBtn.Click 	-= OnResumeButton;
		menuPanel.Click		-= OnPanelMenu;
		diaryNext.Click		-= OnDiaryNext;
		diaryPrev.Click		-= OnDiaryPrev;
		diaryTwn.TweenCompleted -= diaryFade;
		mapBtn.Click       	-= OnMapButton;
		skipBtn.Click       -= OnSkipButton;
		skipBtnTwn.TweenCompleted-= OnSkipBtnFadeComplete;
		maskCongiuTween.TweenCompleted -= OnMaskCongiuTweenComplete;
		skipTutBtn.Click       -= OnSkipTutorialBtn;
		skipNoBtn.Click        -= OnSkipTutorialNoBtn;
		skipYesBtn.Click       -= OnSkipTutorialYesBtn;
		taskListTween.TweenCompleted -= OnListBoxTweenEnd;
		taskNotifyTween.TweenCompleted -= hideTaskNotify;
		btnWindowed.Click 	   -= OnWindowedAction;
	}
}
