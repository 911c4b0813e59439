/*
 * Singleton touch-and-mouse controller that persists across scenes and drives the shared scene
 * plane. On each playable level load it scales the plane to fit the screen, places it, runs the
 * level's key actions and shows or hides entities from game-key values; it redoes the visibility
 * pass whenever a game key changes. Taps, pinches and drags arrive from the gesture recognizers
 * wired in Start. Static flags such as noInput, pinching, gameRunning and enteInDrag gate the
 * handlers: pinches swap between fit scale and maxscale, drags pan the zoomed plane or carry an
 * entity whose id sits in the "carrier" key until a drop target takes it or it is sent back. The
 * clamp helpers need scenaRend and areaSchermo, which only OnLevelWasLoaded sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//controllo touch
public class sC : MonoBehaviour {
	/// <summary>
	/// Entities under the plane, collected at level load; the key-change pass and the "sound"
	/// action walk this array.
	/// </summary>
	public static ente[] enti;
	public static List<cmlData> inventory = new List<cmlData>();
	public static int actLayer;
	/// <summary>
	/// False while a level loads, and set true only once setup finishes for a playable level;
	/// skipped levels leave it false.
	/// </summary>
	public static bool started = false;
	//disabilita input, pinching, inzoom e dragging
	public static bool noInput = false;
	/// <summary>
	/// Read here to block hover cursors and taps, and to choose between panning and carrying during
	/// a drag.
	/// </summary>
	public static bool inDragging = false;
	/// <summary>
	/// When true, a drop takes the topmost hit as its target instead of the second-topmost.
	/// </summary>
	public static bool isGuiDrag = false;
	public static bool gameRunning = false;
	/// <summary>
	/// When true, OnDrag ignores every phase.
	/// </summary>
	public static bool minigameDrag = false;
	public static bool doDebug = false;
	/// <summary>
	/// Set at pinch start and cleared 0.1 s after the pinch ends, so a tap or drag that lands with
	/// the lifting fingers is still ignored.
	/// </summary>
	public static bool pinching = false;
	/// <summary>
	/// True from pickup until 0.1 s after release; blocks taps meanwhile.
	/// </summary>
	public static bool enteInDrag = false;
	public static bool noPinch = false;
	public static ente lastSelection, currentSelection, previousSelection;
	//sclera
	public static SpriteRenderer occluder;
	/// <summary>
	/// When set, icon offsets are applied at scale 1 instead of the scene scale, and a failed drop
	/// calls its OnDragEnded(-1) and clears it.
	/// </summary>
	public static slot currentSlot;
	public static bool noMiniSkip = false;
	
	
	public static Camera cameraMain;
	public float sens = 0.01f;
	/// <summary>
	/// Plane scale when zoomed in; pinchIn and setMaxZoom move to it.
	/// </summary>
	public float maxscale = 2;
	public float pinchScaleFactor = 0.02f;
	[HideInInspector]
	public Transform scenaBase;
	[HideInInspector]
	public TapGesture lastGesture;
	/// <summary>
	/// Fraction of the screen height added to the plane's vertical placement at level load.
	/// </summary>
	public float offperc;
	public dfControl guiPanel;
	public dfGUIManager guiMan;
	////lingua di default
	public static AudioListener audioListener;
	public static string defaultLang;
	public static string sysLang;
	public SystemLanguage DefaultLanguage;
	public bool forzaLinguaDiDefault = false;
	public bool mostraMessaggiDiDebug = true;
	[HideInInspector]
	public float currentSceneScale;
	/// <summary>
	/// Static copy of the live scale, used to scale iconaOff and iconaPivotOff while nothing is in
	/// a slot.
	/// </summary>
	public static float currentSceneScaleFactor;
	[HideInInspector]
	public float scenaScale;
	[HideInInspector]
	public Vector3 oldInputPos;
	[HideInInspector]
	public Vector3 inputPos;
	public static sC screenController;
	private Renderer scenaRend;
	private float estensioneScena;
	private float destinationSceneScale;
	private float zoomReq;
	/// <summary>
	/// tempoTemp is the pickup time; tempoTempCalc is elapsed seconds times 4, so the carried
	/// entity eases toward the finger for the first 0.25 s.
	/// </summary>
	private float tempoTemp, tempoTempCalc;
	private bool inPan;
	/// <summary>
	/// True only while a pinch coroutine runs; it blocks taps, drags and new pinches.
	/// </summary>
	private bool inZoom;
	/// <summary>
	/// True while zoomed in.
	/// </summary>
	private bool pinched;
	public static musicManager mM;
	private Vector3 deltaInputPan;
	/// <summary>
	/// World offset added to the finger when drawing a carried entity and when hit-testing its
	/// drop; Awake overwrites it with ditoOffset.
	/// </summary>
	public static Vector3 toccoOff = new Vector3(0,2,0);
	public static Vector3 iconaOff = Vector3.zero;
	public static Vector3 iconaPivotOff = Vector3.zero;
	public Vector3 ditoOffset = new Vector3(0,0,0);
	private Vector3 zoomedScenaPos;
	/// <summary>
	/// Fitted plane position from level load; zooming out returns here.
	/// </summary>
	private Vector3 defScenaPos;
	private Vector3 currentScenaPos;
	/// <summary>
	/// Plane renderer bounds at fit scale as (min.x, min.y, max.x, max.y); the clamp helpers keep
	/// the zoomed plane around this area.
	/// </summary>
	private Vector4 areaSchermo;
	private ente enteObj;
	public Transform theCurs;
	public ParticleSystem thePart;
	/// <summary>
	/// setCursor indexes this array with 0 to 4, so it needs at least five entries.
	/// </summary>
	public Texture2D[] cursori;
	public Vector2 cursorHotSpot = new Vector2(13,7);
	/// <summary>
	/// Last cursor index set, so Cursor.SetCursor is only called when the index changes.
	/// </summary>
	private int idxCurs;
	
	private GameObject tempGobj;
	private RaycastHit2D hitter;
	private RaycastHit2D[] hit;
	private RaycastHit2D hitterOver;
	private RaycastHit2D[] hitOver;
	private ente enteHitOver;
	private persistentMe persistHitOver;
	private Transform enteTrn;
	private float tempoOver;
	/// <summary>
	/// Finger that started the current drag, -1 when none; update and end events from other fingers
	/// are ignored.
	/// </summary>
	private int dragFingerIndex = -1;
	private suggeRandom suggeHandler;
	
	
	
	
	
	// Use this for initialization
	void Awake(){
		// Set first, so other components can reach the controller from their own Start.
		screenController = this;
		idxCurs = 0;
		Screen.showCursor = true;
		setCursor(0);
		suggeHandler = GetComponent<suggeRandom>();
		// The controller survives level loads, which is why OnLevelWasLoaded runs for each new
		// scene.
		DontDestroyOnLoad(transform.gameObject);
		cameraMain = Camera.main;
		audioListener = cameraMain.GetComponent<AudioListener>();
		inZoom = false;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		lastSelection = null;
		actLayer = 0;
		defaultLang = DefaultLanguage.ToString();
		// Needs an object tagged "occluder" with a SpriteRenderer, or Awake fails here; it starts
		// fully transparent.
		occluder = GameObject.FindWithTag("occluder").GetComponent<SpriteRenderer>();
		occluder.color = new Color(1,1,1,0);
		doDebug = mostraMessaggiDiDebug;
		// Copies the inspector offset into the static that drag code reads.
		toccoOff = ditoOffset;
	}
	static Dictionary<string, int> mt;
	
	// Use this for initialization
	void Start () {
		// Each subscription here is removed in OnDestroy.
		CMLGameKeys.OnKeyEvent += OnKeyEventHappened;
		GetComponent<TapRecognizer>().OnGesture += OnTap;
		GetComponent<PinchRecognizer>().OnGesture += OnPinch;
		GetComponent<DragRecognizer>().OnGesture += OnDrag;
		GetComponent<FingerUpDetector>().OnFingerUp += OnFingerUp;
		mM = GameObject.Find("managerMusica").GetComponent<musicManager>();
	}
	private void setCursor(int val){
		Cursor.SetCursor(cursori[val], cursorHotSpot, CursorMode.Auto);
		idxCurs = val;
	}
	void LateUpdate(){
		// While any blocking state holds, hovering shows the default cursor and does nothing else.
		if(noInput || pinching ||  inDragging || gameRunning || gC.overlayOps){
			if(idxCurs != 0){
				setCursor(0);
			}
			return;
		}
		// A zero direction turns the raycast into a point test at the mouse's world position.
		hitOver = Physics2D.RaycastAll(scrToWptn(Input.mousePosition), Vector2.zero);
		if(hitOver.Length > 0){
			hitterOver = hitOver[0];
			// Keeps the hit with the highest sortingOrder; on a tie the earlier hit stays.
			if(hitOver.Length > 1){
				foreach(RaycastHit2D h in hitOver){
					if(h.collider.renderer.sortingOrder > hitterOver.collider.renderer.sortingOrder){
						hitterOver = h;
					}
				}
			}
			//fine controllo sorting order
			enteTrn = hitterOver.transform;
			enteHitOver = enteTrn.GetComponent<ente>();
			persistHitOver = enteTrn.GetComponent<persistentMe>();
			theCurs.position = scrToWptn(Input.mousePosition);
			
			// Entities shown as persistent, other than menuTrn, pick a cursor by type and reset
			// the suggestion timer.
			if(enteHitOver != null && enteHitOver.tipo != dt.tp.menuTrn && enteHitOver.showPersistent){
				switch(enteHitOver.tipo){
					case dt.tp.slot:
						if(enteHitOver.cursoreTalkMe){
							if(idxCurs != 2){
								setCursor(2);
							}
						}
						else{
							if(idxCurs != 1){
								setCursor(1);
							}
						}
					break;
					case dt.tp.persistente:
						if(idxCurs != 3){
							setCursor(3);
						}
					break;
					case dt.tp.oggetto:
						if(idxCurs != 4){
							setCursor(4);
						}
					break;
					default:
						if(idxCurs != 1){
							setCursor(1);
						}
					break;
				}
				suggeHandler.resetSuggTime();
			}
			else{
				// An object carrying persistentMe but no ente still gets the interactive cursor.
				if(enteHitOver == null && persistHitOver != null){
					if(idxCurs != 1){
						setCursor(1);
					}
					suggeHandler.resetSuggTime();
				}
				else{
					if(idxCurs != 0){
						setCursor(0);
					}
				}
			}
			
		}
		else{
			if(idxCurs != 0){
				setCursor(0);
			}
		}//fine controllo se il raycast colpisce qualcosa
	}

	void OnLevelWasLoaded(int level){
		started = false;
		// Setup runs only for level indices other than 0, 1 and 10 and below 77, and never for the
		// scene named "vuota".
		if(level != 0 && level != 1 && level != 10 && level < 77 && Application.loadedLevelName != "vuota"){
			//resetto tutto
			noInput = false;
			pinching = false;
			pinched = false;
			gameRunning = false;
			noPinch = false;
			//sefetto skip minigiochi in base alla difficolta'
			cmlData diffCML = UDEA.GameKeys.GetFirstNodeOfType("difficulty");
			// Reads the field named "skipminis_" plus the difficulty value, e.g. value "easy"
			// reads "skipminis_easy"; -1 there forbids skipping minigames.
			if(diffCML.Int("skipminis_" + diffCML.String("value")) == -1){
				noMiniSkip = true;
			}
			else{
				noMiniSkip = false;
			}
			diffCML = null;
			//fine effetto skip minigioci
			scenaBase = GameObject.FindWithTag("plane").transform;
			enti = scenaBase.GetComponentsInChildren<ente>();
			scenaRend = scenaBase.renderer;
			//dimensione schermo (bounds.max.x)
			if(cameraMain.aspect <= 1.25f){
				estensioneScena = wrldToSptn(scenaRend.bounds.max).y - wrldToSptn(scenaRend.bounds.min).y;
				scenaScale = Screen.height / estensioneScena;
			}
			else{
				estensioneScena = wrldToSptn(scenaRend.bounds.max).x - wrldToSptn(scenaRend.bounds.min).x;
				scenaScale = Screen.width / estensioneScena;
			}
			// All scale trackers start at the fit scale, i.e. zoomed out.
			currentSceneScale = destinationSceneScale = currentSceneScaleFactor = scenaScale;
			scenaBase.localScale = new Vector3(scenaScale, scenaScale, 1f);
			// Takes the pixel distance from the plane's pivot down to its lower bound, adds
			// offperc of the screen height, and converts that back to a world y; x and z stay.
			currentScenaPos = defScenaPos = scenaBase.position = new Vector3(scenaBase.position.x, scrToWptn(wrldToSptn(scenaBase.position) - wrldToSptn(scenaRend.bounds.min) + new Vector3(0, Screen.height * offperc, 0)).y,scenaBase.position.z);
			//calcolo area osservabile dopo pinch
			areaSchermo = new Vector4(scenaRend.bounds.min.x, scenaRend.bounds.min.y, scenaRend.bounds.max.x, scenaRend.bounds.max.y);
			// The scene name is used as the key whose "act" field is run.
			performActions(Application.loadedLevelName);
			// Triggers with value 0 move to local (100,100,100); other entities with value 0 are
			// deactivated, with a nonzero value are activated unless "inerte" is 1, and keep their
			// state if it is; menuTrn entities are left alone.
			foreach(ente refEnte in enti){
				if(refEnte.tipo != dt.tp.menuTrn){
					if(refEnte.tipo == dt.tp.trigger){
						if(UDEA.GameKeys.Valuei(refEnte.id, "value") == 0){
							refEnte.transform.localPosition = (Vector3.one) * 100;
						}
					}
					else{
						if(UDEA.GameKeys.Valuei(refEnte.id, "value") == 0){
							refEnte.gameObject.SetActive(false);
						}
						else{
							if(UDEA.GameKeys.Valuei(refEnte.id, "inerte") != 1){
								refEnte.gameObject.SetActive(true);
							}
						}
					}
				}
			}//fine foreach
			started = true;
		}//fine if prima di effettuare ricerca in scene/livelli specifici
	}
	//gestione eventi control
	public void OnTap(TapGesture gesture){
		// A tap is dropped during any pinch, zoom animation, drag, minigame or overlay.
		if(noInput || pinching || inZoom || inDragging || enteInDrag || gameRunning || gC.overlayOps){
			return;
		}
		// A tap over an active GUI control is consumed and clears guiOps.
		if(dfGUIManager.ActiveControl != null){
			gC.guiOps = false;
			return;
		}
		//chiudi le notifiche
		gC.gControl.forceCloseTaskNotify();
		gC.gControl.closeTaskList();
		hit = Physics2D.RaycastAll(scrToWptn(gesture.Position), Vector2.zero);
		if(hit.Length > 0){
			hitter = hit[0];
			if(hit.Length > 1){
				foreach(RaycastHit2D h in hit){
					if(h.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder){
						hitter = h;
					}
				}
			}
			// guiOps set means the GUI already handled this tap; it is reset and the scene ignores
			// the tap.
			if(gC.guiOps == false){
				currentSelection = hitter.transform.GetComponent<ente>();
				// Tapping the object named "area_chiusura" while something is selected tells that
				// selection it was tapped out.
				if(lastSelection != null && hitter.transform.name == "area_chiusura" && !pinching){
					lastSelection.tappedOut();
					lastSelection = null;
				}
				else{
					if(currentSelection is ente && !pinching){
						lastGesture = gesture;
						// When zoomed in, tapping a persistente, oggetto or button snaps back to
						// fit scale before the entity handles the tap.
						if (pinched) {
							if (currentSelection.tipo == dt.tp.persistente || currentSelection.tipo == dt.tp.oggetto || currentSelection.tipo == dt.tp.button) {
								setMinZoom();
							}
						}
						currentSelection.tapped(this);
					}
				}
			}
			else{
				gC.guiOps = false;
			}
		}
	}
	
	public void OnPinch(PinchGesture gesture){
		if(noInput || noPinch || gC.overlayOps){
			return;
		}
		// Direction is decided only at pinch start: spreading while zoomed out zooms in, closing
		// while zoomed in zooms out; other combinations only set pinching.
		if(gesture.Phase == ContinuousGesturePhase.Started){
			pinching = true;
			if(!pinched && !inZoom && gesture.Delta.Centimeters >= 0){
				// The plane position and the finger's world point become the zoom anchor for
				// pinchIn.
				oldInputPos = scenaBase.position;
				inputPos = scrToWptn(gesture.Position);
				StopCoroutine("pinchOut"); 
				StopCoroutine("pinchIn"); 
				StartCoroutine("pinchIn");
			}
			else{
				if(pinched && !inZoom && gesture.Delta.Centimeters < 0){
					StopCoroutine("pinchIn"); 
					StopCoroutine("pinchOut"); 
					StartCoroutine("pinchOut");
				}
			}
		}
		else if(gesture.Phase == ContinuousGesturePhase.Ended){
			// Restarting the delayed call keeps a single pending pinchEnd.
			CancelInvoke("pinchEnd");
			Invoke("pinchEnd", 0.1f);
		}
	}
	
	void pinchEnd(){
		pinching = false;
		CancelInvoke("pinchEnd");
	}
	
	IEnumerator pinchIn(){
		inZoom = true;
		float startScale = currentSceneScale;
		float t = 0f;
		// t grows by twice the frame time, so the zoom lasts about 0.5 s with SmoothStep easing.
		while(t <= 1f){
			currentSceneScale = Mathf.SmoothStep(startScale, maxscale, t);
			currentSceneScaleFactor = currentSceneScale;
			scenaBase.localScale = new Vector3(currentSceneScale, currentSceneScale, 1f);
			// Shifts the plane away from the anchor as the scale grows; e.g. scenaScale 1,
			// maxscale 2, anchor x 3, start x 0 ends at x -3 before clamping.
			scenaBase.position = oldInputPos - inputPos * (currentSceneScale - scenaScale);
			scenaBase.position = new Vector3(clampX(scenaBase.position.x), clampY(scenaBase.position.y), scenaBase.position.z);
			
			yield return new WaitForEndOfFrame(); ;
			t += Time.deltaTime * 2f;
		}
		// The loop can stop short of t = 1, so the final scale and position are set exactly.
		currentSceneScale = maxscale;
		currentSceneScaleFactor = currentSceneScale;
		scenaBase.localScale = new Vector3(currentSceneScale, currentSceneScale, 1f);
		scenaBase.position = oldInputPos - inputPos * (currentSceneScale - scenaScale);
		//dolly on
		scenaBase.position = new Vector3(clampX(scenaBase.position.x), clampY(scenaBase.position.y), scenaBase.position.z);
		pinched = true;
		inZoom = false;
		
		StopCoroutine("pinchIn");
	}
	
	IEnumerator pinchOut(){
		inZoom = true;
		float startScale = currentSceneScale;
		oldInputPos = scenaBase.position;
		
		float t = 0f;
		while(t <= 1f){
			// Linear, at four times the frame time, so about 0.25 s back to fit scale while the
			// position slides to defScenaPos.
			currentSceneScale = Mathf.Lerp(startScale, scenaScale, t);
			currentSceneScaleFactor = currentSceneScale;
			scenaBase.localScale = new Vector3(currentSceneScale, currentSceneScale, 1f);
			//posizionamento
			scenaBase.position = Vector3.Lerp(oldInputPos, defScenaPos, t);
			scenaBase.position = new Vector3(clampX(scenaBase.position.x), clampY(scenaBase.position.y), scenaBase.position.z);
			
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime * 4f;
		}
		currentSceneScale = scenaScale;
		currentSceneScaleFactor = currentSceneScale;
		scenaBase.localScale = new Vector3(currentSceneScale, currentSceneScale, 1f);
		scenaBase.position = defScenaPos;
		scenaBase.position = new Vector3(clampX(scenaBase.position.x), clampY(scenaBase.position.y), scenaBase.position.z);
		pinched = false;
		inZoom = false;
		StopCoroutine("pinchOut");
	}
	
	public void OnDrag(DragGesture gesture){
		//verifiche preliminari su eventuale stato di pinch o di zoom in corso
		if(noInput || (pinching && gesture.Phase != ContinuousGesturePhase.Ended) || inZoom || minigameDrag || gC.overlayOps){
			return;
		}
		FingerGestures.Finger f = gesture.Fingers[0];
		if(gesture.Phase == ContinuousGesturePhase.Started){
			dragFingerIndex = f.Index;
			hit = Physics2D.RaycastAll(scrToWptn(gesture.StartPosition), Vector2.zero);
			if(hit.Length > 0){
				hitter = hit[0];
				if(hit.Length > 1){
					foreach(RaycastHit2D h in hit){
						if(h.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder){
							hitter = h;
						}
					}
				}
				
				currentSelection = hitter.transform.GetComponent<ente>();
				// Pickup needs a draggable entity and an empty "carrier" key; the entity's id is
				// then stored there until the drop.
				if(currentSelection != null && currentSelection.draggable && UDEA.GameKeys.isStringEmpty("carrier", "value")){
					//trasparenza drag
					tempoTemp = Time.fixedTime;
					UDEA.GameKeys.Set("carrier", currentSelection.id, "value");
					// Order 500 draws the carried entity above lower sorting orders.
					currentSelection.rende.sortingOrder = 500;
					enteInDrag = true;
					//fine trasparenza drag
					//gestione drag circolare (allineamento rotazioni)
					if(currentSelection.ruotaInDrag){
						currentSelection.alignRot();
					}
					currentSelection.setIconaOff();
				}
				if(!inDragging){
					// Plane position minus the finger's world point, so adding the current finger
					// point later keeps the grabbed spot under the finger.
					oldInputPos = scenaBase.position-scrToWptn(gesture.StartPosition);	
				}
			}
			else{
				// A drag that starts on nothing moves nothing that an earlier one selected.
				currentSelection = null;
			}
		}
		else if(f.Index == dragFingerIndex){
			//if drag pos
			if(gesture.Phase == ContinuousGesturePhase.Updated){
				//se non ho un ente selezionato nello start o se l'ente e' persistente ed e' stato toccato dopo uno
				//zoomIn "dollo" il background della scena
				if(!inDragging && currentSelection != null && !currentSelection.draggable){
					inputPos = oldInputPos + scrToWptn(gesture.Position);
					scenaBase.position = new Vector3(clampX(inputPos.x), clampY(inputPos.y), scenaBase.position.z);
				}
				//se sono in pinch,zoom, se non ho selezione attiva o nessun ente e' draggabile esco
				else{
					if(!pinching && !inZoom && currentSelection is ente && currentSelection.draggable){
						tempoTempCalc = (Time.fixedTime - tempoTemp) * 4;
						// During the first 0.25 s the entity lerps toward the finger; e.g. 0.1 s
						// after pickup the factor is 0.4, so it covers 40% of the gap this update.
						if(tempoTempCalc <= 1){
							currentSelection.trn.position = Vector3.Lerp(currentSelection.trn.position, scrToWptn(gesture.Position) + toccoOff + (iconaOff * (currentSlot != null ? 1 : currentSceneScaleFactor)), tempoTempCalc);
						}
						else{
							currentSelection.trn.position = scrToWptn(gesture.Position) + toccoOff + (iconaOff * (currentSlot != null ? 1 : currentSceneScaleFactor));
						}
						currentSelection.rende.sortingOrder = 500;
						enteInDrag = true;
						// When zoomed in and the finger is in an edge band, the plane shifts 0.2
						// world units per update on that axis, clamped.
						if(pinched && sbordo(gesture.Position) != Vector2.zero){
							scenaBase.position = new Vector3(clampX(scenaBase.position.x + sbordo(gesture.Position).x), clampY(scenaBase.position.y + sbordo(gesture.Position).y), scenaBase.position.z);
						}
					}
				}
			}
			else if(gesture.Phase == ContinuousGesturePhase.Ended){
				// Set first, so the drops that return early end the drag too.
				CancelInvoke("dragEnd");
				Invoke("dragEnd", 0.1f);
				dragFingerIndex = -1;
				inputPos = -1 * scrToWptn(gesture.Position) * 1 / (scenaBase.localScale.x - (maxscale));
				oldInputPos = scenaBase.position + inputPos * (currentSceneScale - scenaScale);
				
				if(!UDEA.GameKeys.isStringEmpty("carrier", "value")){
					// Kept before the hit test, so a drop that meets no target sends this one back.
					previousSelection = currentSelection;
					// Hit-tests the point where the carried entity is drawn, shifted by the icon
					// pivot offset.
					hit = Physics2D.RaycastAll(scrToWptn(gesture.Position) + toccoOff + (iconaOff * (currentSlot != null ? 1 : currentSceneScaleFactor)) + (iconaPivotOff * (currentSlot != null ? 1 : currentSceneScaleFactor)), Vector2.zero);
					if(hit.Length <= 0){
						currentSlotBack();
						return;
					}
					//order by sorting order
					for(int j = hit.Length - 1; j > 0; j--){
						for(int i = 0; i < j; i++){
							if(hit[i].collider.renderer.sortingOrder > hit[i + 1].collider.renderer.sortingOrder){
								RaycastHit2D h = hit[i];
								hit[i] = hit[i + 1];
								hit[i + 1] = h;
							}
						}
					}
					//fine order by sorting order
					if(isGuiDrag){
						hitter = hit[hit.Length-1];
					}
					else{
						// Outside GUI drags the topmost hit is skipped, where the carried entity
						// raised to order 500 is expected, and the one below it is the target;
						// with a single hit the item goes back.
						if(hit.Length - 2 >= 0){
							hitter = hit[hit.Length-2];
						}
						else{
							currentSlotBack();
							return;
						}
					}
					currentSelection = hitter.transform.GetComponent<ente>();
					//se la sessione non e' in pinch ha un nuovo enteDropped e quest'ultimo e' una destinazione valida
					if(!pinching && currentSelection != null && (currentSelection.tipo == dt.tp.the_rotswap || currentSelection.tipo == dt.tp.the_lock || currentSelection.tipo == dt.tp.zz_dropper || currentSelection.tipo == dt.tp.the_container || currentSelection.tipo == dt.tp.zz_pila)){
						currentSelection.dragIn(this);
					}
					else{
						currentSlotBack();
					}
				}
				else{
					currentSlotBack();
				}
			}
		}
	}
	void dragEnd(){
		enteInDrag = false;
		CancelInvoke("dragEnd");
	}
	public void OnFingerUp(FingerUpEvent e){
	}
	
	private void currentSlotBack(){
		// Runs on every failed drop: the slot is told with -1 and cleared, then the carried entity
		// returns to its place if it is still active.
		if(currentSlot != null){
			currentSlot.OnDragEnded(-1);
				currentSlot = null;
		}
		//l'ente trascinato, se ancora attivo, torna al suo posto
		if(previousSelection != null && previousSelection.gameObject.activeInHierarchy){
			previousSelection.posBack();
			previousSelection = null;
		}
	}
	
	void OnKeyEventHappened(object source, UDEAEvent e){
		//match pos lock e individuazione ad individuazione in lista mancante
		if (enti != null && enti.Length > 0) {
			foreach(ente refEnte in enti){
				if (refEnte != null) {
					if(refEnte.tipo != dt.tp.menuTrn){
						if(refEnte.tipo == dt.tp.trigger){
							if(UDEA.GameKeys.Valuei(refEnte.id, "value")==0){
								refEnte.transform.localPosition = (Vector3.one) * 100;
							}
						}
						else{
							if(UDEA.GameKeys.Valuei(refEnte.id, "value")==0){
								refEnte.gameObject.SetActive(false);;
							}
							else{
								if(UDEA.GameKeys.Valuei(refEnte.id, "inerte")!=1){
									refEnte.gameObject.SetActive(true);
								}
							}
						}
					}//fine check non menu element
					// Every surviving entity, menuTrn included, gets local z -0.05; a trigger with
					// value 0 thus ends at local (100,100,-0.05).
					refEnte.transform.localPosition = new Vector3(refEnte.transform.localPosition.x, refEnte.transform.localPosition.y, -0.05f);
				}//fine if che verifica che il riferimento non sia "nullo"
			}//fine ciclo negli enti
		}//fine verifica esistenza di enti nella scena
	}//fine evento di cambiamento chiave
	
	private Vector3 GetWorldPos(Vector2 screenPos){
		var cameraRay = cameraMain.ScreenPointToRay(new Vector3(screenPos.x,screenPos.y,0));
		// Distance along the ray to the z = 0 plane; e.g. origin z -10 and direction z 1 give 10.
		var perpDistance = -cameraRay.origin.z/cameraRay.direction.z;
		return cameraRay.GetPoint(perpDistance);
	}//fine estrazione coordinate mondo
	
	private bool checkBounds(){
		// True only when the plane's screen rectangle covers the whole screen.
		return wrldToSptn(scenaRend.bounds.min).x <= 0 && wrldToSptn(scenaRend.bounds.min).y <= 0 && wrldToSptn(scenaRend.bounds.max).x >= Screen.width && wrldToSptn(scenaRend.bounds.max).y >= Screen.height;
	}//fine check bounds renderer
	
	private float clampX(float val){
		// The range uses fit-scale bounds and current extents; e.g. fit x from -5 to 5 at extents
		// 5 pins x to 0, and doubling the scale (extents 10) allows -5 to 5.
		return Mathf.Clamp(val, areaSchermo.z - scenaRend.bounds.extents.x, scenaRend.bounds.extents.x + areaSchermo.x);
	}//verifica che la scena sia trascinata in posizioni consone per la visualizzazione sull'asse x
	
	private float clampY(float val){
		return Mathf.Clamp(val, areaSchermo.w - scenaRend.bounds.extents.y, scenaRend.bounds.extents.y + areaSchermo.y);
	}//verifica che la scena sia trascinata in posizioni consone per la visualizzazione sull'asse y
	
	public void spostScena(Vector3 coord){
		scenaBase.position = new Vector3(clampX(coord.x), clampY(coord.y), scenaBase.position.z);
	}//fine spostamento scena
	
	//conversioni di coordinate
    public Vector3 scrToWptn(Vector3 val){
        return cameraMain.ScreenToWorldPoint(val);
    }//fine conversioni coordinate
	
	//verifica se punto si trova in prossimita' dei bordi
	private Vector2 sbordo(Vector3 val){
		//bordo.x -> valori compresi fra 0.1 e 0.9 per camera.viewPort
		//bordo.y -> valori compresi fra 0.15 e 0.9 per camera.viewPort
		Vector2 coord = cameraMain.ScreenToViewportPoint(val);
		float xSpost = 0;
		float ySpost = 0;
		if(coord.x <= 0.1f){
			xSpost = 0.2f;
		}
		else{
			if(coord.x >= 0.9f){
				xSpost = -0.2f;
			}
		}
		if(coord.y <= 0.15f){
			ySpost = 0.2f;
		}
		else{
			if(coord.y >= 0.9f){
				ySpost = -0.2f;
			}
		}
		return new Vector2(xSpost, ySpost);
		
	}
	
	private Vector3 wrldToSptn(Vector3 val){
		return cameraMain.WorldToScreenPoint(val);
	}
	
	private Ray scrnptToR(Vector3 val){
		return cameraMain.ScreenPointToRay(val);
	}
	//fine conversioni coordinate	
	public void setMaxZoomDelayed(float val){
		// Invoked by name, so the method name must stay "setMaxZoom".
		Invoke("setMaxZoom", val);
	}
	/// <summary>
	/// Uses zoomedScenaPos, which is only ever default here, so it zooms toward the world origin,
	/// clamped like a pinch.
	/// </summary>
	private void setMaxZoom(){
		scenaBase.localScale = new Vector3(maxscale, maxscale, 1);
		currentSceneScale = currentSceneScaleFactor = maxscale;
		scenaBase.position = new Vector3(clampX(zoomedScenaPos.x), clampY(zoomedScenaPos.y), scenaBase.position.z);
		inZoom = false;
		pinched = true;
		pinching = false;
		CancelInvoke("setMaxZoom");
	}
	public void setMinZoomDelayed(float val){
		Invoke("setMinZoom", val);
	}
	public void setMinZoom(){
		// Instant return to fit scale and position without animation; also used by OnTap when
		// zoomed in.
		scenaBase.localScale = new Vector3(scenaScale, scenaScale, 1);
		currentSceneScale = currentSceneScaleFactor = scenaScale;
		scenaBase.position = defScenaPos;
		inZoom = false;
		pinched = false;
		pinching = false;
		CancelInvoke("setMinZoom");
	}
	
	private void performActions(string token){
		if(token == string.Empty){return;}
		// The "act" field holds comma-separated entries "op key number"; e.g. "+ coins 5, = door
		// 1" adds 5 to coins and sets door to 1 in their "value" fields.
		string act = UDEA.GameKeys.Value(token, "act");
		if(act != string.Empty){
			string[] actions = act.Split(',');
			foreach (string a in actions){
				string[] singleAct = a.Trim().Split(' ');
				// An entry without exactly three words stops all the entries after it.
				if (singleAct.Length != 3) {
					return;
				}//fine verifica correttezza dell'istruzione
				//operazioni consentite in base al segno dell'azione (+ - = sound)
				switch (singleAct [0]) {
				case "+":
					// float.Parse throws on a non-numeric third word.
					UDEA.GameKeys.Add (singleAct [1], float.Parse (singleAct [2]), "value");
					break;
				case "-":
					UDEA.GameKeys.Subtract (singleAct [1], float.Parse (singleAct [2]), "value");
					break;
				case "=":
					UDEA.GameKeys.Setf(singleAct[1], float.Parse(singleAct[2]), "value");
					break;
				case "sound":
					// Plays the first entity with that id and a sound, passing the number, and the
					// return ends the whole action list; unknown ops are ignored.
					foreach (ente refEnte in enti){
						if(refEnte.id == singleAct[1]&&refEnte.entSound != null){
							refEnte.preparePlaySound(float.Parse(singleAct[2]));
							return;
						}
					}
					break;
				}
			}//fine loop 
		}//fine check stringa empty

	}//fine esecuzione azioni
	
	void OnDestroy(){
		// Mirrors the subscriptions made in Start.
		CMLGameKeys.OnKeyEvent -= OnKeyEventHappened;
		GetComponent<TapRecognizer>().OnGesture -= OnTap;
		GetComponent<PinchRecognizer>().OnGesture -= OnPinch;
		GetComponent<DragRecognizer>().OnGesture -= OnDrag;
		GetComponent<FingerUpDetector>().OnFingerUp -= OnFingerUp;
	}//dealloca dell'appena creato dove necessario

}
