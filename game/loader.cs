/*
 * Starts up the game's shared data. It creates empty global containers where they are missing,
 * points the save system at a folder for the platform, and reads player preferences. It then fills
 * game state, actions and combiner from an existing save or else from resource files, loads hints
 * and translations, and polls check every quarter second. When the polling ends, check strips the
 * header nodes, applies the preferences to the game state, rebuilds inventory, diary and task
 * list, and loads the start scene named in the game state.
 */
using UnityEngine;
using System.Collections;

using System.IO;

public class loader : MonoBehaviour 
{
	string fileName = "gamedatasurvey";
	string userPrefs = "userprefsurvey";
	string myex = ".dat";


	float musvol;
	float sfxvol;
	int playtut;
	int difficu;
	
	suggeRandom sR;
	
	bool isResourceEncrypted = true;
	bool isSavemeEncrypted = true;
	
	// Use this for initialization
	void Start () 
	{
		if(UDEA.GameKeys == null)
		{
			UDEA.GameKeys = new CMLGameKeys();
		}
		
		if(aK.Actions == null)
		{
			aK.Actions = new CML(string.Empty);
		}
		
		if(CMB.Combiner == null)
		{
			CMB.Combiner = new CML(string.Empty);
		}
		
		if(HelpManager.Hints == null)
		{
			HelpManager.Hints = new CML(string.Empty);
		}

		if(babel.Traduzione == null)
		{
			babel.Traduzione = new CML(string.Empty);
		}
		
		savemeSetup();
		//caricamento preferenze giocatore
		saveme.LoadFile(userPrefs,isSavemeEncrypted);
		
		// Preferences are copied into fields here because saveme.ClearAll below drops the loaded
		// preference data before the game save is read.
		musvol = saveme.GetData<float>("musicvolume",0);
		sfxvol = saveme.GetData<float>("sfxvolume",0);
		playtut = saveme.GetData<int>("playtutorial",0);
		difficu = saveme.GetData<int>("difficulty",0);
		
		sC.sysLang = saveme.GetData<string>("language",0);
		
		// A save file in the save path is used in place of the starting resource files.
		if(saveExists(fileName,myex)){

				//caricamento game data					
				saveme.ClearAll();
				saveme.LoadFile(fileName,isSavemeEncrypted);
				
				UDEA.GameKeys.ParseFile(saveme.GetData<string>("gamestate",0));
				
				aK.Actions.ParseFile(saveme.GetData<string>("actionlist",0));
				
				CMB.Combiner.ParseFile(saveme.GetData<string>("combinerlist",0));

		}
		else
		{			
			//caricamento states
			UDEA.GameKeys.LoadFile("GameState",isResourceEncrypted);
			aK.Actions.LoadFile("ActionList",isResourceEncrypted);
			CMB.Combiner.LoadFile("CombinerList",isResourceEncrypted);
		}

		     //caricamento efetti help
		HelpManager.Hints.LoadFile("HelpList",isResourceEncrypted);
		babel.Traduzione.LoadFile("indicelingue",isResourceEncrypted);
		
		
		//set random generator
		sR = Camera.main.GetComponent<suggeRandom>();
				
		InvokeRepeating("check",0f,0.25f);
	}
	
	void check()
	{
			// Keeps waiting while the game has not started and none of the four containers holds a
			// CML Header node; the first header to appear, or gC.started, ends the polling.
			if(!gC.started && !UDEA.GameKeys.ContainsANodeOfType("CML Header") && !aK.Actions.ContainsANodeOfType("CML Header") && !CMB.Combiner.ContainsANodeOfType("CML Header") && !HelpManager.Hints.ContainsANodeOfType("CML Header")){return;}
			
			
			// Stops the repeating check so the setup and scene load below run only once.
			CancelInvoke();
			
			//rimozione header- controllo
			UDEA.GameKeys.RemoveNode(UDEA.GameKeys.GetFirstNodeOfTypei("CML Header"));
			aK.Actions.RemoveNode(aK.Actions.GetFirstNodeOfTypei("CML Header"));
			CMB.Combiner.RemoveNode(CMB.Combiner.GetFirstNodeOfTypei("CML Header"));
			HelpManager.Hints.RemoveNode(HelpManager.Hints.GetFirstNodeOfTypei("CML Header"));

			//Aggiusta stato
			
			preliminariGamestate();

			//Aggiorna aiuti
			HelpManager.SyncHint();
			
			//pules inventario
			sC.inventory = UDEA.GameKeys.DataWithField("type","item");	
			// inventoryCreate counts each slot it makes, so the count starts again from 0
			UDEA.GameKeys.Seti("inventory",0);
            if(sC.inventory != null)
            {
				foreach(cmlData c in sC.inventory)
				{
					// Only items with a nonzero value get an inventory slot.
					if(c.Int("value") != 0) gC.gControl.inventoryCreate(c,true);
				}
			}
			
			gC.gControl.prepareDiary();
            gC.gControl.prepareTaskList();
			
			Application.LoadLevel(UDEA.GameKeys.Value("startscena","value"));
	}
	
	//settaggi iniziali da gamestate
	void preliminariGamestate()
	{					
			UDEA.GameKeys.Seti("noinput",0);			
			UDEA.GameKeys.Seti("difficulty",difficu);
			UDEA.GameKeys.Setf("audioSFXvolume",sfxvol);

            //reset tutorial- debug
        if(playtut == 0)
            {
                // A preference of 0 zeroes the tutorial progress keys and sets the listed taken
                // and inserted flags to 1; any other value only sets playtutorial to 1.
                UDEA.GameKeys.Seti("playtutorial",0);
                UDEA.GameKeys.Seti("tutStep0",0);
                UDEA.GameKeys.Seti("frecciaTut1_scena",0);
                UDEA.GameKeys.Seti("tutorial1_testo",0);
                UDEA.GameKeys.Seti("tutorial2_testo",0);
                UDEA.GameKeys.Seti("giornaleparte1_item",0);
                UDEA.GameKeys.Seti("giornaleparte2_item",0);
                UDEA.GameKeys.Seti("giornaleparte2_grafica",0);

                UDEA.GameKeys.Seti("giornaleparte1_preso",1);
                UDEA.GameKeys.Seti("giornaleparte2_preso",1);
                UDEA.GameKeys.Seti("giornalecombinato_inserito",1);
                UDEA.GameKeys.Seti("puntina1_inserita",1);
                UDEA.GameKeys.Seti("puntina2_inserita",1);
                UDEA.GameKeys.Seti("puntina3_inserita",1);
                UDEA.GameKeys.Seti("puntina4_inserita",1);
                UDEA.GameKeys.Seti("giornalecombinato_grafica",1);
                UDEA.GameKeys.Seti("tutCompleto",1);
            }
			else
			{
				UDEA.GameKeys.Seti("playtutorial",1);
			}
			

			// Switches to the music track stored in the game state; mGetinNow does nothing when
			// that track is already the current one.
			sC.mM.mGetinNow(UDEA.GameKeys.Valuei("currentmusic","value"));

			sR.setup(UDEA.GameKeys.GetFirstNodeOfType("difficulty"));
	}
	
	//Setting save variable
	void savemeSetup()
	{
		 saveme.SetKey("REPLACE_WITH_32_CHAR_SAVE_KEY_00");
         saveme.SetFileExtension(myex);
		
		setDataPath();
	}
		
	//Get and setup specific data path
	void setDataPath()
	{
		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			string myPath = string.Empty;

			// Windows major versions 5 and lower use the shared application data folder; later
			// versions use the per-user one.
			int v = System.Environment.OSVersion.Version.Major;

			if(v <= 5)
			{
				myPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
			}
			else
			{
				myPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
			}

			myPath += "/Elronix/OccultusMC_survey";
			
			// The folder is created when missing, before it is handed to saveme.
			if(!Directory.Exists(myPath))
			{
				Directory.CreateDirectory(myPath);
			}

			
			saveme.SetPath(myPath + "/");
			
			
		}
		else if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
		{
			
			//DA MACOS
			saveme.SetPath(Application.dataPath + "/");
		
		}
		
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			string myPath = Application.persistentDataPath;
			// On mobile the last path segment is removed, so "/a/b/files" becomes "/a/b", and no
			// trailing slash is added as on desktop; other platforms get no path here.
			myPath = myPath.Substring(0,myPath.LastIndexOf('/'));
			
			saveme.SetPath(myPath);
		}			
	}

	
	//Check if a specific file exists
	bool saveExists(string nome,  string estenz)
	{
		System.Collections.ArrayList myFiles;
		
		 saveme.SetFileExtension(estenz);
		 myFiles = saveme.GetLocalFileNames(saveme.GetPath()); //Check path and get files as ArrayList
		

		// True only when the list returned for the save path holds an entry equal to nome, since
		// ArrayList.Contains compares with Equals.
		return (myFiles.Contains(nome));

	}
}
