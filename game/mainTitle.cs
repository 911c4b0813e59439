/*
 * Runs the title screen. It waits for a set number of title elements to register, plays the intro
 * animation, then fades in the main menu, whose PLAY, QUIT, OPTIONS and CREDITS choices arrive
 * through selection. Each panel is shown and hidden by a pair of opacity tweens, and each
 * TweenCompleted handler hides and disables its panel once opacity reaches 0; when fromStart is
 * set, these handlers chain on into the black fade. Settings are loaded from the encrypted saveme
 * prefs file in Start and written back by savePrefs. When the black fade out finishes after PLAY,
 * every GUI handler is unhooked, AbbandonaScena is raised and the intro scene or the loader scene
 * is loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class mainTitle : MonoBehaviour {

	/// <summary>
	/// Raised by loadGame with a null source and null arguments just before the scene changes, so
	/// subscribers must not rely on either.
	/// </summary>
	public event TitleEventHandler AbbandonaScena;
	/// <summary>
	/// startAnim lets the title animation play only once exactly this many distinct centerMeOnTitle
	/// objects have registered through ready.
	/// </summary>
	public int numeroElementi = 1;
	/// <summary>
	/// Pixel offset inside the cursor texture that acts as the click point, passed to
	/// Cursor.SetCursor in Awake.
	/// </summary>
	public Vector2 cursorHotSpot = new Vector2(13, 7);
	
	/// <summary>
	/// Set to true by Start and by selection while a transition runs; cleared by doAppearMain and
	/// by optionsPanelFadeEnded when an overlay closes without starting the game.
	/// </summary>
	[HideInInspector]
	public bool noclick;

	/// <summary>
	/// Copied into gC.surveyBigFish in Awake; Start can later turn the shared flag off while this
	/// field keeps its Inspector value.
	/// </summary>
	public bool surveyBigFish;
	
	public musicManager musicM;
	
	/// <summary>
	/// Filled by ready without duplicates; its count gates startAnim, and OnSkipLogos deactivates
	/// every object in it.
	/// </summary>
	private List<centerMeOnTitle> lista = new List<centerMeOnTitle>();
	private Animation anima;
	
	private float volumeMusica;
	private float volumeSfx;
	
	public AudioSource inquiet;
	public AudioSource dramatic;
	public AudioSource clicked;
	public AudioSource clupIn;
	public AudioSource clupOut;
	
	public dfTweenFloat blackFade;
	public GameObject mainSceen;
	public dfSprite blurredBorders;
	public dfSprite langSprt;
	public dfSprite musicBar;
	public dfSprite sfxBar;
	public dfSprite resetPlaceHolder;
	public dfButton skipLogos;
	public dfButton btnCloseOptionsPanel;
	public dfButton gameOptBtn;
	public dfButton audioOptBtn;
	public dfButton sxLangBtn;
	public dfButton dxLangBtn;
	public dfButton resetGameBtn;
	public dfButton resetSureYesBtn;
	public dfButton resetSureNoBtn;
	public dfButton easyModeBtn;
	public dfButton normalModeBtn;
	public dfButton hardModeBtn;
	public dfButton playTutYesBtn;
	public dfButton playTutNoBtn;
	public dfButton gameOptOkBtn;
	public dfButton minusMusicBtn;
	public dfButton plusMusicBtn;
	public dfButton minusSfxBtn;
	public dfButton plusSfxBtn;
	public dfButton audioOptOkBtn;
	public dfButton okNoticeBtn;
	public dfPanel optionsPanel;
	public dfPanel generalOptionsPanel;
	public dfPanel noticePanel;
	public dfPanel resetGameSurePanel;
	public dfPanel audioPanel;
	public dfPanel gamePanel;
	public dfPanel choseTutPanel;
	public dfPanel creditsPanel;
	public dfTweenFloat optionsPanelFade;
	public dfTweenFloat generalOptPanelFade;
	public dfTweenFloat audioOptPanelFade;
	public dfTweenFloat gameOptPanelFade;
	public dfTweenFloat tutSurePanelFade;
	public dfTweenFloat creditsPanelFade;
	public dfTweenVector3 creditsScrollTween;
	public Texture2D cursore;

	private genericTitleButton lastSelection;
	/// <summary>
	/// Tutorial choice, 0 or 1, saved under "playtutorial"; refreshPlayTut draws only these two
	/// values.
	/// </summary>
	private int faiTutorial;
	/// <summary>
	/// Difficulty 0, 1 or 2, saved under "difficulty"; any other value leaves the mode buttons
	/// untouched in refreshMode.
	/// </summary>
	private int gameDifficulty;
	
	private List<string> languages = new List<string>();
	/// <summary>
	/// Index into languages, kept in 0..Count-1 by the wrap-around in the arrow handlers and by
	/// findLangPosition falling back to 0.
	/// </summary>
	private int langPosition;
	
	/// <summary>
	/// Stays false until the game options are confirmed once; while false, PLAY opens the game
	/// options panel instead of starting.
	/// </summary>
	private bool gameOptionDone;
	
	/// <summary>
	/// Set by PLAY; it makes the fade-end handlers chain into blackFadeOut and makes OnGameOptOKBtn
	/// close the whole overlay instead of going back to general options.
	/// </summary>
	private bool fromStart;
	/// <summary>
	/// When false, starting the game loads "testa" and sets this to true; when true it loads
	/// "loader". Deleting the game save sets it back to false.
	/// </summary>
	private bool introVista;
	private bool changedRes;

	//SAVEME-------------------------------
	string fileName = "gamedatasurvey";
	string userPrefs = "userprefsurvey";

	string myex = ".dat";

	/// <summary>
	/// Both the load in Start and savePrefs pass this flag, so the prefs file is written and read
	/// the same way.
	/// </summary>
	bool isSavemeEncrypted = true; 
	//SAVEME-----------------------------------
	//BIG FISH LINK----------------------------
	string linkName = "bigfishLink";
	string bigfex = ".xml";
	//BIG FISH LINK----------------------------

	void Awake()
	{
		Screen.showCursor = true;
		Cursor.SetCursor(cursore, cursorHotSpot, CursorMode.Auto);		//setta il cursore personalizzato
		anima = this.GetComponent<Animation>();
		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// The list order defines langPosition. Prefs store the language name rather than the
		// index, and refreshFlag uses each name as a sprite name.
		languages.Clear();
		languages.Add("English");
		languages.Add("Italian");
		languages.Add("French");
		languages.Add("Spanish");
		languages.Add("German");
		languages.Add("Russian");
		// Application.systemLanguage names such as "Italian" match entries here, and any other
		// system language maps to index 0. Saved prefs in Start may override this value.
		langPosition = findLangPosition(Application.systemLanguage.ToString());
		faiTutorial = 1;
		gameDifficulty = 0;
		gameOptionDone = false;
		fromStart = false;
		introVista = false;
		gC.surveyBigFish = surveyBigFish;			//informa la demo se è coinvolta in una big fish suvey oppure no
		changedRes = false;
	}

	void OnApplicationQuit()
	{
		// Opens the link loaded in Start, and only while the shared flag survived the lookup
		// there.
		if(gC.surveyBigFish == true)
			Application.OpenURL(gC.bigFishlink);
		
		PlayerPrefs.DeleteAll();
	}

	void Start()
	{
		noticePanel.Hide();
		noticePanel.Disable();
		// PlayerPrefs is cleared here and again on quit, so no PlayerPrefs data carries over
		// between runs.
		specificheBuild();		//questa funzione si occupa di cancellare la risoluzione salvata nel player prefs.
		// Sets the key, the .dat extension and the save path, and must run before any other saveme
		// call below.
		savemeSetup();
		if(gC.surveyBigFish == true)
		{
			if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
				saveme.SetPath(Application.dataPath + "/");
			
			if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				string posByEllaza = Application.persistentDataPath;
				// Drops the last path segment, e.g. "/data/app/files" becomes "/data/app", with no
				// trailing slash added.
				posByEllaza = posByEllaza.Substring(0, posByEllaza.LastIndexOf('/'));
				saveme.SetPath(posByEllaza);
			}
			ArrayList nomiFile;
			// Switching to .xml lets the link file be listed; saveExists switches back to .dat
			// before the prefs lookup below.
			saveme.SetFileExtension(bigfex);
			nomiFile = saveme.GetLocalFileNames(saveme.GetPath());
			// The listing is matched against the bare name without extension, the same way
			// saveExists does it.
			if(nomiFile.Contains(linkName) == true)
			{
				saveme.LoadFile(linkName, false);
				// The second argument false reads the link file unencrypted.
				gC.bigFishlink = saveme.GetData<string>("indirizzo", 0);
			}
			else
			{
				Debug.LogError("Big Fish link mancante!");
				// With the flag off, OnApplicationQuit opens no link.
				gC.surveyBigFish = false;
			}
			// Restores the settings folder, which on Windows differs from the folder used for the
			// link lookup.
			setDataPath();
		}
		// First run: music at 0.5 and sfx at 1.0 are written at once, so the file exists on the
		// next start.
		if(saveExists(userPrefs, myex) == false)
		{
			volumeMusica = 0.5f;
			volumeSfx = 1.0f;
			musicM.setMusicVolumeOnly(volumeMusica);
			savePrefs();
		}
		else
		{
			saveme.LoadFile(userPrefs, isSavemeEncrypted);
			
			volumeMusica = saveme.GetData<float>("musicvolume", 0);
			volumeSfx = saveme.GetData<float>("sfxvolume", 0);
			faiTutorial = saveme.GetData<int>("playtutorial", 0);
			gameDifficulty = saveme.GetData<int>("difficulty", 0);
			// The language is stored by name and mapped back to an index; an unknown name falls
			// back to 0.
			langPosition = findLangPosition(saveme.GetData<string>("language", 0));
			gameOptionDone = saveme.GetData<bool>("options", 0);
			introVista = saveme.GetData<bool>("introvista", 0);
			musicM.setMusicVolumeOnly(volumeMusica);
			// Values are copied into the fields first, then the loaded entries are cleared from
			// saveme.
			saveme.ClearAll();
		}
		refreshResetGame();
		noclick = true;
		blurredBorders.Opacity = 0;
		optionsPanel.Opacity = 0;
		optionsPanel.Hide();
		optionsPanel.Disable();
		generalOptionsPanel.Opacity = 0;
		generalOptionsPanel.Hide();
		generalOptionsPanel.Disable();
		resetGameSurePanel.Hide();
		resetGameSurePanel.Disable();
		audioPanel.Hide();
		audioPanel.Disable();
		gamePanel.Hide();
		gamePanel.Disable();
		creditsPanel.Hide();
		creditsPanel.Disable();
		refreshFlag();
		refreshVolumes();
		refreshMode();
		refreshPlayTut();
		
		//setto tutti gli eventi delle gui
		skipLogos.Click += OnSkipLogos;
		audioOptBtn.Click += OnAudioOptBtn;
		gameOptBtn.Click += OnGameOptBtn;
		sxLangBtn.Click += OnSxLangBtn;
		dxLangBtn.Click += OnDxLangBtn;
		resetGameBtn.Click += OnResetGameBtn;
		btnCloseOptionsPanel.Click += OnCloseOptionsPanel;
		audioOptOkBtn.Click += OnAudioOptOKBtn;
		gameOptOkBtn.Click += OnGameOptOKBtn;
		minusMusicBtn.Click += OnMinusMusicBtn;
		plusMusicBtn.Click += OnPlusMusicBtn;
		minusSfxBtn.Click += OnMinusSfxBtn;
		plusSfxBtn.Click += OnPlusSfxBtn;
		easyModeBtn.Click += OnEasyModeBtn;
		normalModeBtn.Click += OnNormalModeBtn;
		hardModeBtn.Click += OnHardModeBtn;
		playTutYesBtn.Click += OnPlayTutYesBtn;
		playTutNoBtn.Click += OnPlayTutNoBtn;
		resetSureYesBtn.Click += OnYesSureBtn;
		resetSureNoBtn.Click += OnNoSureBtn;
		okNoticeBtn.Click += OnOkNotice;
		optionsPanelFade.TweenCompleted += optionsPanelFadeEnded;
		generalOptPanelFade.TweenCompleted += generalOptPanelFadeEnd;
		tutSurePanelFade.TweenCompleted += tutConfirmPanelFadeEnd;
		audioOptPanelFade.TweenCompleted += audioPanelFadeEnd;
		gameOptPanelFade.TweenCompleted += gamePanelFadeEnd;
		blackFade.TweenCompleted += blackFadeEnded;
		creditsPanelFade.TweenCompleted += creditsFadeOutEnded;
		creditsScrollTween.TweenCompleted += creditsScrollEnded;
		// Polls every 0.1 s; startAnim cancels this repeat once enough elements have registered.
		InvokeRepeating("startAnim",0.1f,0.1f);
	}
	
	void Update()
	{
		// In windowed mode, a desktop resolution of at most 800x600 forces fullscreen and shows
		// the notice panel that OnOkNotice closes.
		if(Screen.fullScreen == false)
		{
			if(Screen.currentResolution.width <= 800)
			{
				if(Screen.currentResolution.height <= 600)
				{
					Screen.fullScreen = true;
					noticePanel.Enable();
					noticePanel.Show();
				}
			}
		}
	}
	
	public void OnOkNotice(dfControl control, dfMouseEventArgs mouseEvent)
	{
		noticePanel.Hide();
		noticePanel.Disable();
	}
	
	public void OnSkipLogos(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Hides every registered element, then goes straight to the main menu through appearMain.
		lista.ForEach(obj => {obj.gameObject.SetActive(false);});
		appearMain();
	}
	
	/// <summary>
	/// Closes the whole overlay and saves prefs. creditsScrollEnded also ends credits by clicking
	/// this button, so they close through this path too.
	/// </summary>
	public void OnCloseOptionsPanel(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		playClupOut();
		optionsPanelFadeOut();
		generalOptPanelFadeOut();
		savePrefs();
	}
	
	public void OnAudioOptBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		playClupIn();
		playClupOut();
		// generalOptPanelFadeEnd chains into the black fade only when fromStart is set, so here it
		// only hides the panel.
		generalOptPanelFadeOut();
		audioPanelFadeIn();
	}
	
	public void OnMinusMusicBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		// Steps of 0.1 clamped to [0, 1]; for example, 0.05 minus 0.1 gives -0.05, which is
		// clamped to 0.
		volumeMusica -= 0.1f;
		if(volumeMusica < 0)
			volumeMusica = 0;
		// The music manager is updated at once, while the sfx handlers below only change the
		// field.
		musicM.setMusicVolume(volumeMusica);
		refreshVolumes();
	}
	
	public void OnPlusMusicBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		volumeMusica += 0.1f;
		if(volumeMusica > 1)
			volumeMusica = 1;
		musicM.setMusicVolume(volumeMusica);
		refreshVolumes();
	}
	
	public void OnMinusSfxBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		// The new value is used straight away by the click sounds, but it reaches musicM.sfxVol
		// only when savePrefs runs.
		volumeSfx -= 0.1f;
		if(volumeSfx < 0)
			volumeSfx = 0;
		refreshVolumes();
	}
	
	public void OnPlusSfxBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		volumeSfx += 0.1f;
		if(volumeSfx > 1)
			volumeSfx = 1;
		refreshVolumes();
	}
	
	public void OnAudioOptOKBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		playClupIn();
		playClupOut();
		generalOptPanelFadeIn();
		audioPanelFadeOut();
	}
	
	public void OnGameOptBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		playClupIn();
		playClupOut();
		generalOptPanelFadeOut();
		gamePanelFadeIn();
	}
	
	public void OnEasyModeBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		gameDifficulty = 0;		//0 --> facile  1 --> normale  2 --> dannato
		refreshMode();
	}
	
	public void OnNormalModeBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		gameDifficulty = 1;
		refreshMode();
	}
	
	public void OnHardModeBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		gameDifficulty = 2;
		refreshMode();
	}
	
	public void OnPlayTutYesBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		faiTutorial = 1;		//0 --> no   1 --> si
		refreshPlayTut();
	}
	
	public void OnPlayTutNoBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		faiTutorial = 0;
		refreshPlayTut();
	}
	
	public void OnGameOptOKBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		playClupIn();
		playClupOut();
		// Marks the options as done and saves them. From PLAY, the overlay fades out and
		// optionsPanelFadeEnded starts the black fade; otherwise the view returns to general
		// options.
		gameOptionDone = true;
		savePrefs();
		if(!fromStart)
			generalOptPanelFadeIn();
		gamePanelFadeOut();
		if(fromStart)
			optionsPanelFadeOut();
	}
	
	public void OnSxLangBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		langPosition--;
		// Wraps around, e.g. from 0 to 5 with the six languages.
		if(langPosition < 0)
			langPosition = languages.Count-1;
		refreshFlag();
	}
	
	public void OnDxLangBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		langPosition++;
		// Wraps around, e.g. from 5 back to 0.
		if(langPosition >= languages.Count)
			langPosition = 0;
		refreshFlag();
	}
	
	/// <summary>
	/// This button is visible only when a game save exists (see refreshResetGame); it opens the
	/// confirmation panel.
	/// </summary>
	public void OnResetGameBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		playClupIn();
		playClupOut();
		generalOptPanelFadeOut();
		tutConfirmPanelFadeIn();
	}
	
	public void OnNoSureBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		playClupIn();
		playClupOut();
		tutConfirmPanelFadeOut();
		generalOptPanelFadeIn();
	}
	
	public void OnYesSureBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		playClick();
		// The extension is set first because the survey lookup or saveExists may have left a
		// different one.
		saveme.SetFileExtension(myex);
		saveme.DeleteFile(fileName);
		// The next start shows the intro again, but this reaches the prefs file only when a later
		// savePrefs runs.
		introVista = false;
		// With the save gone, the reset button is hidden and the tutorial choice panel is shown.
		refreshResetGame();
		playClupIn();
		playClupOut();
		tutConfirmPanelFadeOut();
		generalOptPanelFadeIn();
	}
	
	public void selection(genericTitleButton chi)
	{
		// noclick is set for every id; ids outside 0..3 do nothing else.
		noclick = true;
		switch(chi.id)
		{
			case 0:		//P L A Y
				fromStart = true;
				if(gameOptionDone)
				{
					blackFadeOut();
				}
				else
				{
					// The close button is hidden, so the player can leave only through the game
					// options OK button, which sets gameOptionDone.
					btnCloseOptionsPanel.Hide();
					btnCloseOptionsPanel.Disable();
					optionsPanelFadeIn();
					gamePanelFadeIn();
				}
				break;
			case 1:		//Q U I T
				Application.Quit();
				break;
			case 2:		//O P T I O N S
				playClupIn();
				optionsPanelFadeIn();
				generalOptPanelFadeIn();
				chi.showPressed();
				// Remembered so that optionsPanelFadeEnded can release the pressed look; that
				// handler relies on it being set here or in case 3.
				lastSelection = chi;
				break;
			case 3:		//C R E D I T S
				playClupIn();
				chi.showPressed();
				lastSelection = chi;
				optionsPanelFadeIn();
				creditsPanelFadeIn();
				// When the scroll finishes, creditsScrollEnded closes the overlay by itself.
				creditsScrollTween.Play();
				break;
		}
	}
	
	private void blackFadeEnded()
	{
		// The fade in from doAppearMain also completes here; with fromStart still false it is
		// ignored.
		if(fromStart)
		{
			loadGame();
			// Starts the music if PLAY came before the delayed playMusic call ran.
			if(!musicM.hasBegun)
				playMusic();
			if(introVista == true)
				Application.LoadLevel("loader");
			else
			{
				introVista = true;
				savePrefs();
				Application.LoadLevel("testa");
			}
		}
	}
	
	/// <summary>
	/// Fade-in pattern: enable, set opacity to 0, show, then tween 0→1. The matching FadeEnd
	/// handler hides the panel only when opacity ended at 0, so the end of a fade in leaves it
	/// visible.
	/// </summary>
	private void gamePanelFadeIn()
	{
		gamePanel.Enable();
		gamePanel.Opacity = 0;
		gamePanel.Show();
		gameOptPanelFade.StartValue = 0;
		gameOptPanelFade.EndValue = 1;
		gameOptPanelFade.Play();
	}
	
	private void gamePanelFadeOut()
	{
		// Opacity is forced to 1 so that the tween starts from fully visible even if a fade in was
		// still running.
		gamePanel.Opacity = 1;
		gameOptPanelFade.StartValue = 1;
		gameOptPanelFade.EndValue = 0;
		gameOptPanelFade.Play();
	}
	
	private void gamePanelFadeEnd()
	{
		// Runs after both directions; only a finished fade out hides and disables the panel.
		if(gamePanel.Opacity == 0)
		{
			gamePanel.Hide();
			gamePanel.Disable();
		}
	}
	
	private void audioPanelFadeIn()
	{
		audioPanel.Enable();
		audioPanel.Opacity = 0;
		audioPanel.Show();
		audioOptPanelFade.StartValue = 0;
		audioOptPanelFade.EndValue = 1;
		audioOptPanelFade.Play();
	}
	
	private void audioPanelFadeOut()
	{
		audioPanel.Opacity = 1;
		audioOptPanelFade.StartValue = 1;
		audioOptPanelFade.EndValue = 0;
		audioOptPanelFade.Play();
	}
	
	private void audioPanelFadeEnd()
	{
		if(audioPanel.Opacity == 0)
		{
			audioPanel.Hide();
			audioPanel.Disable();
		}
	}
	
	private void tutConfirmPanelFadeIn()
	{
		resetGameSurePanel.Enable();
		resetGameSurePanel.Opacity = 0;
		resetGameSurePanel.Show();
		tutSurePanelFade.StartValue = 0;
		tutSurePanelFade.EndValue = 1;
		tutSurePanelFade.Play();
	}
	
	private void tutConfirmPanelFadeOut()
	{
		resetGameSurePanel.Opacity = 1;
		tutSurePanelFade.StartValue = 1;
		tutSurePanelFade.EndValue = 0;
		tutSurePanelFade.Play();
	}
	
	private void tutConfirmPanelFadeEnd()
	{
		if(resetGameSurePanel.Opacity == 0)
		{
			resetGameSurePanel.Hide();
			resetGameSurePanel.Disable();
		}
	}
	
	/// <summary>
	/// Also re-enables the close button, which generalOptPanelFadeOut disables so it cannot be
	/// clicked mid-transition.
	/// </summary>
	private void generalOptPanelFadeIn()
	{
		btnCloseOptionsPanel.Enable();
		generalOptionsPanel.Enable();
		generalOptionsPanel.Opacity = 0;
		generalOptionsPanel.Show();
		generalOptPanelFade.StartValue = 0;
		generalOptPanelFade.EndValue = 1;
		generalOptPanelFade.Play();
	}
	
	private void generalOptPanelFadeOut()
	{
		btnCloseOptionsPanel.Disable();
		generalOptionsPanel.Opacity = 1;
		generalOptPanelFade.StartValue = 1;
		generalOptPanelFade.EndValue = 0;
		generalOptPanelFade.Play();
	}
	
	private void generalOptPanelFadeEnd()
	{
		if(generalOptionsPanel.Opacity == 0)
		{
			generalOptionsPanel.Hide();
			generalOptionsPanel.Disable();
			// After PLAY, hiding general options leads on into the game start.
			if(fromStart)
			{
				blackFadeOut();
			}
		}
	}
	
	private void optionsPanelFadeIn()
	{
		optionsPanel.Enable();
		optionsPanel.Opacity = 0;
		optionsPanel.Show();
		optionsPanelFade.StartValue = 0;
		optionsPanelFade.EndValue = 1;
		optionsPanelFade.Play();
	}
	
	private void optionsPanelFadeOut()
	{
		optionsPanel.Opacity = 1;
		optionsPanelFade.StartValue = 1;
		optionsPanelFade.EndValue = 0;
		optionsPanelFade.Play();
	}
	
	private void optionsPanelFadeEnded()
	{
		// The credits are torn down here as well, because credits and options share this overlay.
		if(optionsPanel.Opacity == 0)
		{
			optionsPanel.Hide();
			optionsPanel.Disable();
			creditsScrollTween.Stop();
			creditsPanel.Opacity = 0;
			creditsPanel.Hide();
			creditsPanel.Disable();
			// Without PLAY, the menu button is un-pressed and clicks are allowed again; with PLAY,
			// the black fade begins.
			if(!fromStart)
			{
				playClick();
				lastSelection.hidePressed();
				noclick = false;
			}
			else
			{
				blackFadeOut();
			}
		}
	}
	
	private void creditsPanelFadeIn()
	{
		btnCloseOptionsPanel.Enable();
		creditsPanel.Enable();
		creditsPanel.Opacity = 0;
		creditsPanel.Show();
		creditsPanelFade.StartValue = 0;
		creditsPanelFade.EndValue = 1;
		creditsPanelFade.Play();
	}
	
	private void creditsPanelFadeOut()
	{
		btnCloseOptionsPanel.Disable();
		creditsPanel.Opacity = 1;
		creditsPanelFade.StartValue = 1;
		creditsPanelFade.EndValue = 0;
		creditsPanelFade.Play();
	}
	
	private void creditsFadeOutEnded()
	{
		if(creditsPanel.Opacity == 0)
		{
			creditsPanel.Opacity = 0;
			creditsScrollTween.Stop();
			creditsPanel.Hide();
			creditsPanel.Disable();
		}
	}
	
	private void creditsScrollEnded()
	{
		// Simulates a close click, so credits end through OnCloseOptionsPanel, including
		// savePrefs.
		btnCloseOptionsPanel.DoClick();
	}
	
	public void appearMain()
	{
		// Stops the intro animation and plays the dramatic cue, then shows the menu after 0.05 s.
		anima.Stop();
		skipLogos.Hide();
		skipLogos.Disable();
		//leviamo dall'evento lo skip visto che verrà disattivato e riattivato con i pulsanti del menu.
		skipLogos.Click -= OnSkipLogos;
		playDramatic();
		Invoke("doAppearMain",0.05f);
	}
	
	private void doAppearMain()
	{
		CancelInvoke("doAppearMain");
		blurredBorders.Opacity = 1;
		// A 0.1 s black fade from 1 to 0 reveals the scene; the music follows 3 s later unless
		// PLAY starts it first.
		blackFadeIn(0.1f);
		mainSceen.SetActive(true);
		noclick = false;
		Invoke("playMusic",3);
	}
	
	private void startAnim()
	{
		// Waits for exactly numeroElementi registrations before playing the animation.
		if(lista.Count != numeroElementi)
			return;
		CancelInvoke("startAnim");
		anima.Play();
	}
	
	public void loadGame()
	{
		//***SCENAEVENTS***
		skipLogos.Click -= OnSkipLogos;
		audioOptBtn.Click -= OnAudioOptBtn;
		gameOptBtn.Click -= OnGameOptBtn;
		sxLangBtn.Click -= OnSxLangBtn;
		dxLangBtn.Click -= OnDxLangBtn;
		resetGameBtn.Click -= OnResetGameBtn;
		btnCloseOptionsPanel.Click -= OnCloseOptionsPanel;
		audioOptOkBtn.Click -= OnAudioOptOKBtn;
		gameOptOkBtn.Click -= OnGameOptOKBtn;
		minusMusicBtn.Click -= OnMinusMusicBtn;
		plusMusicBtn.Click -= OnPlusMusicBtn;
		minusSfxBtn.Click -= OnMinusSfxBtn;
		plusSfxBtn.Click -= OnPlusSfxBtn;
		easyModeBtn.Click -= OnEasyModeBtn;
		normalModeBtn.Click -= OnNormalModeBtn;
		hardModeBtn.Click -= OnHardModeBtn;
		playTutYesBtn.Click -= OnPlayTutYesBtn;
		playTutNoBtn.Click -= OnPlayTutNoBtn;
		resetSureYesBtn.Click -= OnYesSureBtn;
		resetSureNoBtn.Click -= OnNoSureBtn;
		okNoticeBtn.Click -= OnOkNotice;
		optionsPanelFade.TweenCompleted -= optionsPanelFadeEnded;
		generalOptPanelFade.TweenCompleted -= generalOptPanelFadeEnd;
		tutSurePanelFade.TweenCompleted -= tutConfirmPanelFadeEnd;
		audioOptPanelFade.TweenCompleted -= audioPanelFadeEnd;
		gameOptPanelFade.TweenCompleted -= gamePanelFadeEnd;
		blackFade.TweenCompleted -= blackFadeEnded;
		creditsPanelFade.TweenCompleted -= creditsFadeOutEnded;
		creditsScrollTween.TweenCompleted -= creditsScrollEnded;
		// The event is raised only when something has subscribed to it.
		if(AbbandonaScena != null)
			AbbandonaScena(null, null);
	}

	void savemeSetup()
	{
		saveme.SetKey("REPLACE_WITH_32_CHAR_SAVE_KEY_00");
		saveme.SetFileExtension(myex);
		setDataPath();
	}
	
	void setDataPath()
	{
		//Set il percorso in base alla piattaforma
		
		if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
		{			
			string myDocs = string.Empty;
			int osVersion = System.Environment.OSVersion.Version.Major;
			
			if(osVersion <= 5)					//Windows XP
				myDocs = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
			else								//Vista+
				myDocs = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
			
			myDocs += "/Elronix/OccultusMC_survey";
			if (!System.IO.Directory.Exists (myDocs))
				System.IO.Directory.CreateDirectory (myDocs);
			saveme.SetPath(myDocs + "/");
			
		}
		else if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
			saveme.SetPath(Application.dataPath + "/");
		
		// Mobile platforms use the parent of persistentDataPath; platforms not listed keep the
		// earlier path.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			string posByEllaza = Application.persistentDataPath;
			posByEllaza = posByEllaza.Substring(0, posByEllaza.LastIndexOf('/'));
			saveme.SetPath(posByEllaza);
		}
	}

	bool saveExists(string nome, string estenz)
	{
		ArrayList nomiFile;
		saveme.SetFileExtension(estenz);		//non deleterebbe veramente, chè la lista non sarebbe popolata coi file della categoria specificata, sotto.
		// Only files with the current extension are listed, so the name is compared without it.
		nomiFile = saveme.GetLocalFileNames(saveme.GetPath());
		return nomiFile.Contains(nome);
	}

	void savePrefs()
	{
		// Starts from empty data, then writes the same seven keys that Start reads.
		saveme.ClearAll();
		
		saveme.AddData<float>(volumeMusica, "musicvolume", 0);
		saveme.AddData<float>(volumeSfx, "sfxvolume", 0);
		saveme.AddData<int>(faiTutorial, "playtutorial",0);
		saveme.AddData<int>(gameDifficulty, "difficulty",0);
		saveme.AddData<string>(languages[langPosition], "language",0);
		saveme.AddData<bool>(gameOptionDone, "options", 0);
		saveme.AddData<bool>(introVista, "introvista", 0);
		saveme.SaveFile(userPrefs, isSavemeEncrypted);
		// Also pushes the sfx volume and the language name to the music manager.
		musicM.sfxVol = volumeSfx;
		musicM.ling = languages[langPosition];
	}

	void refreshResetGame()
	{
		// The tutorial choice panel is offered only while no game save exists.
		if(saveExists(fileName, myex) == false)
		{
			resetGameBtn.Hide();
			resetGameBtn.Disable();
			resetPlaceHolder.Enable();
			resetPlaceHolder.Show();
			choseTutPanel.Enable();
			choseTutPanel.Show();
		}
		else
		{
			resetGameBtn.Enable();
			resetGameBtn.Show();
			resetPlaceHolder.Hide();
			resetPlaceHolder.Disable();
			choseTutPanel.Hide();
			choseTutPanel.Disable();
		}
	}
	
	void refreshPlayTut()
	{
		// Setting both the background and the hover sprites keeps the selected look while the
		// pointer is over it.
		switch(faiTutorial)
		{
			case 0:
				playTutNoBtn.Focus();
				playTutNoBtn.BackgroundSprite = "btn_no_pressed";
				playTutNoBtn.HoverSprite = "btn_no_pressed";
				playTutYesBtn.Unfocus();
				playTutYesBtn.BackgroundSprite = "btn_yes_normal";
				playTutYesBtn.HoverSprite = "btn_yes_normal";
				break;
			case 1:
				playTutNoBtn.Unfocus();
				playTutNoBtn.BackgroundSprite = "btn_no_normal";
				playTutNoBtn.HoverSprite = "btn_no_normal";
				playTutYesBtn.Focus();
				playTutYesBtn.BackgroundSprite = "btn_yes_pressed";
				playTutYesBtn.HoverSprite = "btn_yes_pressed";
				break;
		}
	}
	
	void refreshMode()
	{
		switch(gameDifficulty)
		{
			case 0:
				easyModeBtn.Focus();
				easyModeBtn.BackgroundSprite = "btn_easy_pressed";
				easyModeBtn.HoverSprite = "btn_easy_pressed";
				normalModeBtn.Unfocus();
				normalModeBtn.BackgroundSprite = "btn_normal_normal";
				normalModeBtn.HoverSprite = "btn_normal_normal";
				hardModeBtn.Unfocus();
				hardModeBtn.BackgroundSprite = "btn_hard_normal";
				hardModeBtn.HoverSprite = "btn_hard_normal";
				break;
			case 1:
				easyModeBtn.Unfocus();
				easyModeBtn.BackgroundSprite = "btn_easy_normal";
				easyModeBtn.HoverSprite = "btn_easy_normal";
				normalModeBtn.Focus();
				normalModeBtn.BackgroundSprite = "btn_normal_pressed";
				normalModeBtn.HoverSprite = "btn_normal_pressed";
				hardModeBtn.Unfocus();
				hardModeBtn.BackgroundSprite = "btn_hard_normal";
				hardModeBtn.HoverSprite = "btn_hard_normal";
				break;
			case 2:
				easyModeBtn.Unfocus();
				easyModeBtn.BackgroundSprite = "btn_easy_normal";
				easyModeBtn.HoverSprite = "btn_easy_normal";
				normalModeBtn.Unfocus();
				normalModeBtn.BackgroundSprite = "btn_normal_normal";
				normalModeBtn.HoverSprite = "btn_normal_normal";
				hardModeBtn.Focus();
				hardModeBtn.BackgroundSprite = "btn_hard_pressed";
				hardModeBtn.HoverSprite = "btn_hard_pressed";
				break;
		}
	}

	void specificheBuild()
	{
		//la lascio eventualmente per settaggi specifici delle build, come eliminare tutto il player prefs.
		PlayerPrefs.DeleteAll();
	}
	
	void refreshVolumes()
	{
		// Volumes already lie in 0..1, so they map straight to the bar fill.
		musicBar.FillAmount = volumeMusica;
		sfxBar.FillAmount = volumeSfx;
	}
	
	void refreshFlag()
	{
		// Each language name doubles as the flag sprite name.
		langSprt.SpriteName = languages[langPosition];
	}
	
	int findLangPosition(string val)
	{
		if(languages.Contains(val))
			return languages.IndexOf(val);
		return 0;
	}
	
	public void playClick()
	{
		// Every interface sound plays at volumeSfx.
		clicked.slPlayPlain(volumeSfx);
	}

	public void playClupIn()
	{
		clupIn.slPlayPlain(volumeSfx);
	}
	
	public void playClupOut()
	{
		clupOut.slPlayPlain(volumeSfx);
	}
	
	public void playDramatic()
	{
		// The dramatic cue uses the music volume and stops the inquiet source.
		dramatic.slPlayPlain(volumeMusica);
		inquiet.slStop();
	}
	
	public void playInquietant()
	{
		inquiet.slPlayPlain(volumeMusica);
	}
	
	public void playMusic()
	{
		// Cancels the pending 3 s call, so that an early call does not make beginPlay run twice.
		CancelInvoke("playMusic");
		musicM.beginPlay();
	}
	
	public void ready(centerMeOnTitle obj)
	{
		// Duplicates are ignored, so the count reflects distinct elements.
		if(!lista.Contains(obj))
		{
			lista.Add(obj);
		}
	}
	
	public void blackFadeIn(float durata = 0.5f)
	{
		// 1→0 uncovers the screen, and blackFadeOut does 0→1; both finish in blackFadeEnded.
		blackFade.StartValue = 1;
		blackFade.EndValue = 0;
		blackFade.Length = durata;
		blackFade.Play();
	}
	
	public void blackFadeOut(float durata = 0.5f)
	{
		blackFade.StartValue = 0;
		blackFade.EndValue = 1;
		blackFade.Length = durata;
		blackFade.Play();
	}
	
	/// <summary>
	/// Signature used by AbbandonaScena.
	/// </summary>
	public delegate void TitleEventHandler(object source, UDEAEvent e);
}
