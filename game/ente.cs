/*
 * Drives one interactive scene element whose behaviour is chosen by its tipo value and whose
 * persistent state lives in GameKeys records keyed by id. Taps enter through tapped and drops of a
 * dragged element enter through dragIn; both read the id of the dragged element from the "carrier"
 * key, check requirement strings with checkANDtoken, and run scripted action strings through
 * performActions. Animated returns, rotations, close-up pop-ups and fades run as coroutines and
 * Invoke calls started by method name. Start must run before dragIn for a zz_pila element, because
 * Start creates the list of placed pieces and subscribes OnLeaveScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using dt;
using static UDEA;

/// <summary>
/// Most runtime state is kept in GameKeys fields under this element's id (opos, olay, poc, spos,
/// epos, cont and others) rather than in instance fields, so it can be read by other elements that
/// look this one up by id.
/// </summary>
public class ente : MonoBehaviour {

	public tp tipo;
	public string id;
	public bool draggable;
	public bool showPersistent;
	/// <summary>
	/// Added to the sprite's sortingOrder so the indicator ring created by indicateMe draws above
	/// the element.
	/// </summary>
	public int persistentOrderOff = 2;
	public bool rotaswapNoRot;
	public bool isGate3D;
	public bool ruotaInDrag;
	public bool dropperOneShot;
	public bool resetPosOnDisable;
	public bool cursoreTalkMe;
	/// <summary>
	/// Alpha gained per second during revealIn and lost during revealOut; zero or less makes both
	/// instant.
	/// </summary>
	public float fspeed;
	public AudioSource entSound;
	public AudioSource entRotSound;
	[HideInInspector] public SpriteRenderer rende;
	public Vector3 hOff;
	[HideInInspector] public Transform trn;
	string syladorVal;
	Color colore;
	float alphaVal;
	float alphaStart;
	float alphaDest;
	float sens;
	bool goFade;
	/// <summary>
	/// Pieces accepted so far by a zz_pila element, in drop order; resetPila sends them back and
	/// empties it.
	/// </summary>
	List<ente> listaEnti;
	/// <summary>
	/// Partner of the last rotswap exchange; doPosBack restores its sorting order once this element
	/// lands and then clears it.
	/// </summary>
	ente specialEnte;
	ParticleSystem indiMe;
	/// <summary>
	/// Full viewport in normalized coordinates, used to tell whether the indicator ring would be on
	/// screen.
	/// </summary>
	Rect viewPort = new Rect(0, 0, 1, 1);
	Vector3 vision;

	void Awake() {
		// Cached once here because almost every method reads the renderer and transform.
		rende = GetComponent<SpriteRenderer>();
		trn   = GetComponent<Transform>();
	}
	// Use this for initialization
	void Start () {
		if (draggable) {
			// Records the home position and sorting order that doPosBack and OnDisable return to;
			// "f10" keeps ten decimals so the stored vector reads back almost unchanged.
			GameKeys.Set(id, trn.localPosition.ToString("f10"), "opos");
			GameKeys.Seti(id, rende.sortingOrder, "olay");
		}
		if (tipo == tp.the_rotswap) {
			GameKeys.Seti(id, rende.sortingOrder, "olay");
		}
		if (rende) {
			if (fspeed > 0) {
				StartCoroutine("revealIn");
			} else {
				rende.color = new Color(rende.color.r, rende.color.g, rende.color.b, 1);
				if (rende.collider2D) {
					rende.collider2D.enabled = true;
				}
			}
		}
		// The inner Value call gives the name of the completion key, and the outer call reads that
		// key, so the list is only built while the stack puzzle is unsolved.
		if (tipo == tp.zz_pila && GameKeys.Value(GameKeys.Value(id, "compltok"), "value") == "0") {
			listaEnti = new List<ente>();
			// Removing before adding keeps OnLeaveScene subscribed at most once, even when both
			// this branch and the showPersistent branch run.
			gC.gControl.AbbandonaScena -= OnLeaveScene;
			gC.gControl.AbbandonaScena += OnLeaveScene;
		}
		if (showPersistent) {
			gC.gControl.showEnte+= indicateMe;
			gC.gControl.AbbandonaScena -= OnLeaveScene;
			gC.gControl.AbbandonaScena += OnLeaveScene;
		}
	}
	void OnEnable() {
		// The 0.2 s delay goes through Invoke, so the method name string must keep matching
		// indicateMeDelayed.
		if (showPersistent && GameKeys.Valuei("persistentHelp", "value") == 1) {
			Invoke("indicateMeDelayed", 0.2f);
		}
	}
	void OnDisable() {
		cmlData tempData = GameKeys.GetFirstNodeOfType(id);
		// Snaps straight to the stored home position and stops any return animation still running,
		// so a disabled element is not left part way.
		if (draggable && resetPosOnDisable && tempData != null && tempData.String("opos") != string.Empty) {
			StopCoroutine("doPosBack");
			trn.localPosition = tempData.Vector("opos");
		}
	}
	void indicateMeDelayed() {
		indicateMe(true, null);
	}
	/// <summary>
	/// Unsubscribes both handlers so this element no longer gets events once the scene is left, and
	/// puts back any unfinished stack puzzle so its pieces and flags are reset.
	/// </summary>
	public void OnLeaveScene(object source, UDEAEvent e) {
		gC.gControl.AbbandonaScena -= OnLeaveScene;
		gC.gControl.showEnte -= indicateMe;
		if (tipo == tp.zz_pila && GameKeys.Value(GameKeys.Value(id, "compltok"), "value") == "0") {
			resetPila();
		}
	}
	/// <summary>
	/// The event source is cast to bool: true creates and plays a ring at hOff under this element,
	/// false destroys the current ring. Nothing happens while the current level's "ho" value is not
	/// empty.
	/// </summary>
	public void indicateMe(object source, UDEAEvent e) {
		if (GameKeys.Value(Application.loadedLevelName, "ho") != string.Empty) {
			return;
		}
		bool val = (bool) source;
		if (val) {
			indiMe = Instantiate(gC.gControl.ring) as ParticleSystem;
			indiMe.transform.parent = trn;
			indiMe.transform.localPosition = hOff;
			vision = sC.cameraMain.WorldToViewportPoint(indiMe.transform.position);
			// When the ring would fall outside the camera view, it is dropped and randomPersistent
			// is called instead.
			if (viewPort.Contains(vision)) {
				indiMe.renderer.sortingLayerName = rende.sortingLayerName;
				indiMe.renderer.sortingOrder = rende.sortingOrder + persistentOrderOff;
				indiMe.Play();
				indiMe.transform.SendMessage("conta", SendMessageOptions.DontRequireReceiver);
			} else {
				gC.gControl.randomPersistent();
				if (indiMe != null) {
					Destroy(indiMe.gameObject);
				}
			}
		} else {
			if (indiMe != null) {
				Destroy(indiMe.gameObject);
			}
		}
	}
	/// <summary>
	/// Passes when any entry of the "brqr" field is met, and passes when the field is empty.
	/// Entries are comma separated "key=value" pairs, and a bare key means "key=1"; for example
	/// "door,lamp=2" passes if door has value 1 or lamp has value 2.
	/// </summary>
	bool checkORtoken() {
		cmlData tempData = GameKeys.GetFirstNodeOfType(id);
		bool pass = false;
		string token = tempData.String("brqr");
		if (token != string.Empty) {
			string[] tokens = token.Split(',');
			foreach (string tk in tokens) {
				string bk = tk.IndexOf("=") < 0 ? tk + "=1" : tk;
				string[] bits = bk.Split('=');
				string k = bits[0].Trim();
				int v = -1;
				// An unparseable value leaves v at 0 because TryParse writes 0 on failure, and an
				// explicit -1 is also turned into 0 below.
				int.TryParse(bits[1].Trim(), out v);
				if (v == -1) {
					v = 0;
				}
				if (GameKeys.DoesHave(k, v, "value")) {
					pass = true;
					break;
				}
			}
		} else {
			pass = true;
		}
		return pass;
	}
	/// <summary>
	/// Same entry format as checkORtoken, but every entry must hold and the field name is passed
	/// in. An empty field passes, so elements without requirements always qualify.
	/// </summary>
	bool checkANDtoken(string token) {
		cmlData tempData = GameKeys.GetFirstNodeOfType(id);
		bool pass = true;
		string tokenValue = tempData.String(token);
		if (tokenValue != string.Empty) {
			string[] tokens = tokenValue.Split(',');
			foreach (string tk in tokens) {
				string bk = tk.IndexOf("=") < 0 ? tk + "=1" : tk;
				string[] bits = bk.Split('=');
				string k = bits[0].Trim();
				int v = -1;
				int.TryParse(bits[1].Trim(), out v);
				if (v == -1) {
					v = 0;
				}
				if (GameKeys.DoesNotHave(k, v, "value")) {
					pass = false;
				}
			}
		}
		return pass;
	}

	/// <summary>
	/// Runs a comma separated list of actions read from the given field, each made of exactly three
	/// space separated words, such as "+ coins 5, closeup last 0.5". The first entry that does not
	/// split into three words ends the whole method, so later entries are skipped.
	/// </summary>
	void performActions(string token = "act") {
		string act = GameKeys.Value(id, token);
		// Read once before the loop, so the carrier check after each action compares against the
		// carrier as it was when the method started.
		string carrierID = GameKeys.Value("carrier", "value");
		
		if (act != string.Empty) {
			string[] methods = act.Split(',');
			foreach (string meth in methods) {
				string[] bits = meth.Trim().Split(' ');
				if (bits.Length != 3) {
					return;
				}
				switch (bits[0]) {
					case "+" :
						GameKeys.Add(bits[1], float.Parse(bits[2]), "value");
						break;
					case  "-" :
						GameKeys.Subtract(bits[1], float.Parse(bits[2]), "value");
						break;
					case  "=" :
						GameKeys.Setf(bits[1], float.Parse(bits[2]), "value");
						break;
					case "closeup" :
						switch (bits[1]) {
							case "last" :
								if (sC.lastSelection != null) {
									// The third word is the delay in seconds before the last
									// close-up is closed.
									Invoke("closeLastCloseUp", float.Parse(bits[2]));
								}
								break;
							default :
								break;
						}
						break;
					case "sound" :
						foreach (ente e in sC.enti) {
							if (e.id == bits[1] && e.entSound != null) {
								e.preparePlaySound(float.Parse(bits[2]));
								// Returning here ends the whole action list after the first
								// element that plays a sound, not just this case.
								return;
							}
						}
						break;
					case "ghostclock" :
						gC.gControl.clockBtn.Disable();
						break;
					case "pdiario" :
						switch (bits[1]) {
							case "add" :
								gC.gControl.addToDiary(bits[2], true);
								break;
						}
						break;
					case "itm" :
						switch (bits[1]) {
							case "bck" :
								if (bits[2] == "carrier") {
									if (sC.currentSlot != null) {
										sC.currentSlot.OnDragEnded(-1);
										sC.currentSlot = null;
									} else {
										foreach (ente e in sC.enti) {
											if (e.id == GameKeys.Value("carrier", "value")) {
												e.posBack();
												break;
											}
										}
									}
								}
								break;
							case "rim" :
								gC.gControl.slotRemove(bits[2]);
								break;
						}
						break;
					case "mfield" :
						// The second word is "key@field". In the third word '@' stands for a comma
						// and '#' for a space, because real ones would be eaten by the outer
						// splits; for example "mfield door@itr a@b" sets door's itr field to
						// "a,b", and "*" clears it.
						string[] ffbits = bits[1].Trim().Split(new char[] {'@', ' '}, System.StringSplitOptions.RemoveEmptyEntries);
						if (ffbits.Length == 2) {
							if (bits[2] == "*") {
								GameKeys.Set(ffbits[0], string.Empty, ffbits[1]);
							} else {
								string newmeth_value = bits[2].Replace('@', ',').Replace('#', ' ');
								GameKeys.Set(ffbits[0], newmeth_value, ffbits[1]);
							}
						}
						break;
					case "snotify" :
						gC.gControl.ttx.showTextDelay(babel.trd(bits[2]), float.Parse(bits[1]));
						break;
					case "snotifytut" :
						gC.gControl.ttx.showText(babel.trd(bits[1]), "helpback");
						break;
					case "mscore" :
						switch (bits[1]) {
							case "clue" :
								sC.mM.mGetin(int.Parse(bits[2]), true);
								break;
							case "fadeto" :
								sC.mM.mGetin(int.Parse(bits[2]), false);
								break;
							case "pause" :
								sC.mM.mPause();
								break;
							case "replay" :
								sC.mM.mContinue();
								break;
							default :
								break;
						}
						break;
					case "zoom" :
						switch (bits[1]) {
							case "min" :
								sC.screenController.setMinZoomDelayed(float.Parse(bits[2]));
								break;
							case "max" :
								sC.screenController.setMaxZoomDelayed(float.Parse(bits[2]));
								break;
							default :
								break;
						}
						break;
					case "switchsprites" :
						gameObject.SendMessageUpwards("switchSprites", int.Parse(bits[1]), SendMessageOptions.DontRequireReceiver);
						break;
					default :
						break;
				}
				// After any action whose target key is the current carrier and whose value has
				// dropped to 0, the carrier is treated as used up: the slot is told it was taken,
				// or the carrier key is cleared.
				if (bits[1] == carrierID && GameKeys.Valuei(bits[1], "value") == 0) {
					if (sC.currentSlot != null) {
						sC.currentSlot.taken();
					} else {
						GameKeys.Set("carrier", string.Empty, "value");
					}
				}
			}
		}
		return;
	}
	public void preparePlaySound(float t) {
		// Delays the sound through Invoke, so the name string has to match plasyEnteSound exactly.
		Invoke("plasyEnteSound", t);
	}
	void plasyEnteSound() {
		if (entSound) {
			entSound.slPlay();
		}
	}
	void closeLastCloseUp() {
		if (sC.lastSelection != null) {
			sC.lastSelection.tappedOut();
			sC.lastSelection = null;
		}
		// Also cancels any other pending call, so several queued close requests run only once.
		CancelInvoke("closeLastCloseUp");
	}
	public void externalCloseLastCloseUp(float tm = 0) {
		Invoke("closeLastCloseUp", tm);
	}
	/// <summary>
	/// Handles an element being dropped on this one. In most branches the outcome is either
	/// accepting the carrier or sending it back (the slot ends its drag, or the matching element
	/// animates home), and the carrier key is cleared at the end.
	/// </summary>
	public void dragIn(sC scrCtrl) {
		string carrierID, slotID, replID;
		ente otherEnte;
		switch (tipo) {
			case tp.zz_felem :
				break;
			case tp.the_openscene :
				break;
			case tp.the_kinsat :
				break;
			case tp.the_cpopup :
				break;
			case tp.the_closeup :
				break;
			case tp.the_rotswap :
				// The itr field lists the ids allowed to swap with this element, separated by
				// commas or spaces.
				List<string> okids = GameKeys.Value(id, "itr").Split(new char[] {',', ' '}, System.StringSplitOptions.RemoveEmptyEntries).ToList<string>();
				if (okids.Contains(GameKeys.Value("carrier", "value"))) {
					entSound.slPlay();
					foreach (ente e in sC.enti) {
						if (e.id == GameKeys.Value("carrier", "value")) {
							// Exchanges the two stored home positions, so both posBack calls below
							// animate each element to the other's old place; the raised
							// sortingOrder keeps this one on top until doPosBack restores olay.
							GameKeys.Set(id, GameKeys.Value(e.id, "opos"), "opos");
							GameKeys.Set(e.id, trn.localPosition.ToString("f10"), "opos");
							specialEnte = e;
							rende.sortingOrder = 499;
							e.posBack();
							posBack();
							trn.parent.SendMessage("swapDone", new ente[] {e, this}, SendMessageOptions.DontRequireReceiver);
							break;
						}
					}
				} else {
					if (sC.currentSlot != null) {
						sC.currentSlot.OnDragEnded(-1);
						sC.currentSlot = null;
					} else {
						foreach (ente e in sC.enti) {
							if (e.id == GameKeys.Value("carrier", "value")) {
								e.posBack();
								break;
							}
						}
					}
				}
				GameKeys.Set("carrier", string.Empty, "value");
				break;
			case tp.the_lock :
				carrierID = GameKeys.Value("carrier", "value");
				// A lock accepts exactly one id, compared as a whole string with the itr field; on
				// a mismatch the carrier goes back and the optional actfail actions and txtfail
				// message are used.
				if (GameKeys.Value(id, "itr") == carrierID) {
					entSound.slPlay();
					performActions();
				} else {
					if (sC.currentSlot != null) {
						sC.currentSlot.OnDragEnded(-1);
						sC.currentSlot = null;
					} else {
						foreach (ente e in sC.enti) {
							if (e.id == carrierID) {
								e.posBack();
								sC.previousSelection = null;
								break;
							}
						}
					}
					if (GameKeys.Value(id, "actfail") != string.Empty) {
						performActions("actfail");
					}
					if (GameKeys.Value(id, "txtfail") != string.Empty) {
						gC.gControl.ttx.showText(babel.trd(GameKeys.Value(id, "txtfail")), "invback_faded");
					}
				}
				carrierID = string.Empty;
				GameKeys.Set("carrier", string.Empty, "value");
				break;
			case tp.the_sloted :
				break;
			case tp.zz_dropper :
				carrierID = GameKeys.Value("carrier", "value");
				if (dropperOneShot) {
					// In one-shot mode only the part before the first '_' is matched against itr;
					// for example carrier "gem_3" matches "gem" and sets "gem_<this id>_dropped".
					// Otherwise the full id is matched and sets "gem_3_dropped".
					string[] bits = carrierID.Split(new char[] {'_'}, System.StringSplitOptions.RemoveEmptyEntries);
					if (bits.Length > 0) {
						slotID = bits[0];
					} else {
						slotID = string.Empty;
					}
				} else {
					slotID = carrierID;
				}
				if (carrierID != string.Empty && slotID != string.Empty) {
					string[] okays = GameKeys.Value(id, "itr").Trim().Split(new char[] {',', ' '}, System.StringSplitOptions.RemoveEmptyEntries);
					bool noMatch = true;
					if (dropperOneShot) {
						replID = slotID;
					} else {
						replID = carrierID;
					}
					foreach (string idrghtSolution in okays) {
						if (idrghtSolution == replID) {
							if (dropperOneShot) {
								GameKeys.Seti(idrghtSolution + "_" + id + "_dropped", 1, "value");
							} else {
								GameKeys.Seti(idrghtSolution + "_dropped", 1, "value");
							}
							noMatch = false;
							break;
						}
					}
					if (noMatch) {
						if (sC.currentSlot != null) {
							sC.currentSlot.OnDragEnded(-1);
							sC.currentSlot = null;
						} else {
							foreach (ente e in sC.enti) {
								if (e.id == carrierID) {
									e.posBack();
									sC.previousSelection = null;
									break;
								}
							}
						}
					} else {
						entSound.slPlay();
						if (sC.currentSlot != null) {
							sC.currentSlot.taken();
						} else {
							// Without a slot, the carrier is used up by setting its value to 0;
							// one-shot droppers also set their own value to 0.
							GameKeys.Seti(carrierID, 0, "value");
						}
						if (dropperOneShot) {
							GameKeys.Set("carrier", string.Empty, "value");
							GameKeys.Seti(id, 0, "value");
						}
					}
					GameKeys.Set("carrier", string.Empty, "value");
				}
				break;
			case tp.the_container :
				// Drops that come from a slot are always refused here; only an element already in
				// the scene can be contained.
				if (sC.currentSlot != null) {
					sC.currentSlot.OnDragEnded(-1);
					sC.currentSlot = null;
					GameKeys.Set("carrier", string.Empty, "value");
					return;
				}
				if (GameKeys.isStringEmpty("carrier", "value")) {
					return;
				}
				sC.previousSelection = null;
				carrierID = GameKeys.Value("carrier", "value");
				// The carrier's "crd" field is the token the container stores; carriers without
				// one are sent back.
				string tkn = GameKeys.Value(carrierID, "crd");
				otherEnte = null;
				foreach (ente e in sC.enti) {
					if (e.id == carrierID) {
						otherEnte = e;
					}
				}
				if (otherEnte != null && carrierID != string.Empty && tkn != string.Empty) {
					// A container holds one element. Its "<id>_contained" key stores the token in
					// value and the carrier id in bring, and the carrier's cont field points back
					// to it so posBack can empty the container later.
					string contenuto = GameKeys.Value(id + "_contained", "value");
					if (contenuto == string.Empty) {
						entSound.slPlay();
						otherEnte.trn.localPosition = trn.localPosition;
						otherEnte.rende.sortingOrder = GameKeys.Valuei(carrierID, "olay");
						string oldContainer = GameKeys.Value(carrierID, "cont");
						// Empties the container the carrier was in before, so one element is never
						// recorded in two containers.
						if (oldContainer != string.Empty) {
							GameKeys.Set(oldContainer, string.Empty, "value");
						}
						GameKeys.Set(id + "_contained", tkn, "value");
						GameKeys.Set(id + "_contained", carrierID, "bring");
						GameKeys.Set(carrierID, id + "_contained", "cont");
						GameKeys.Set("carrier", string.Empty, "value");
					} else {
						if (otherEnte != null) {
							GameKeys.Set("carrier", string.Empty, "value");
							otherEnte.posBack();
						}
					}
				} else if (otherEnte != null) {
					GameKeys.Set("carrier", string.Empty, "value");
					otherEnte.posBack();
				}
				break;
			case tp.zz_pila :
				if (sC.currentSlot != null) {
					sC.currentSlot.OnDragEnded(-1);
					sC.currentSlot = null;
					GameKeys.Set("carrier", string.Empty, "value");
					return;
				}
				if (GameKeys.isStringEmpty("carrier", "value")) {
					return;
				}
				sC.previousSelection = null;
				carrierID = GameKeys.Value("carrier", "value");
				otherEnte = null;
				foreach (ente e in sC.enti) {
					if (e.id == carrierID) {
						otherEnte = e;
					}
				}
				// Stack puzzle. The poc field is the index of the last accepted piece (resetPila
				// sets it to -1), and a piece is accepted only if its post field equals poc + 1,
				// so pieces must arrive in post order. This branch relies on listaEnti, which
				// Start creates only while the puzzle is unsolved.
				string[] sol = GameKeys.Value(id, "sol").Split(new char[] {',', ' '}, System.StringSplitOptions.RemoveEmptyEntries);
				int tstk = GameKeys.Valuei(id, "tstk");
				if (otherEnte != null && GameKeys.Valuei(otherEnte.id, "post") == (GameKeys.Valuei(id, "poc") + 1)) {
					if (otherEnte != null) {
						otherEnte.entSound.slPlay();
					} else {
						entSound.slPlay();
					}
					GameKeys.Set(otherEnte.id, "0", "value");
					// An accepted piece is hidden by setting its value to 0, and the key named by
					// its dest field is set to 1.
					GameKeys.Set(GameKeys.Value(otherEnte.id, "dest"), "1", "value");
					if (GameKeys.Valuei(id, "poc") <= GameKeys.Valuei(id, "tstk")) {
						GameKeys.Add(id, 1, "poc");
					}
					listaEnti.Add(otherEnte);
					if (GameKeys.Valuei(id, "poc") == 0 && GameKeys.Value(id, "bckelem") != string.Empty) {
						GameKeys.Set(GameKeys.Value(id, "bckelem"), "1", "value");
					}
					// With tstk 2, the check runs after the third piece (poc 2, three pieces,
					// three solution entries) and compares each piece's dest with sol in drop
					// order; the result is applied 0.25 s later.
					if (GameKeys.Valuei(id, "poc") == tstk && listaEnti.Count == (tstk + 1) && sol.Length == (tstk + 1)) {
						if (GameKeys.Value(id, "endelem") != string.Empty) {
							GameKeys.Set(GameKeys.Value(id, "endelem"), "1", "value");
						}
						bool didComplete = true;
						for (int idx = 0; idx <= tstk; idx++) {
							if (sol[idx] != GameKeys.Value(listaEnti[idx].id, "dest")) {
								didComplete = false;
							}
						}
						if (didComplete) {
							Invoke("completePila", 0.25f);
						} else {
							Invoke("resetPila", 0.25f);
						}
					}
				} else {
					if (otherEnte != null) {
						otherEnte.posBack();
					}
				}
				GameKeys.Set("carrier", string.Empty, "value");
				break;
			default :
				break;
		}
	}
	/// <summary>
	/// Sets poc back to -1, clears the optional background, end and complete flags, and for each
	/// placed piece makes it visible again, sends it home and clears its dest key.
	/// </summary>
	void resetPila() {
		GameKeys.Set(id, "-1", "poc");
		if (GameKeys.Value(id, "bckelem") != string.Empty) {
			GameKeys.Set(GameKeys.Value(id, "bckelem"), "0", "value");
		}
		if (GameKeys.Value(id, "endelem") != string.Empty) {
			GameKeys.Set(GameKeys.Value(id, "endelem"), "0", "value");
		}
		if (GameKeys.Value(id, "complelem") != string.Empty) {
			GameKeys.Set(GameKeys.Value(id, "complelem"), "0", "value");
		}
		listaEnti.ForEach(obj => {
			GameKeys.Set(obj.id, "1", "value");
			obj.posBack();
			GameKeys.Set(GameKeys.Value(obj.id, "dest"), "0", "value");
		});
		listaEnti.Clear();
		CancelInvoke("resetPila");
	}
	/// <summary>
	/// Setting the completion key to 1 also stops Start and OnLeaveScene from treating the puzzle
	/// as unsolved.
	/// </summary>
	void completePila() {
		if (GameKeys.Value(id, "complelem") != string.Empty) {
			GameKeys.Set(GameKeys.Value(id, "complelem"), "1", "value");
		}
		GameKeys.Set(GameKeys.Value(id, "compltok"), "1", "value");
		CancelInvoke("completePila");
	}
	public void tapped(sC scrCtrl) {
		// The tap actions in "tact" run before the type-specific handling, for every tipo,
		// whenever trqr is set and met.
		if (GameKeys.Value(id, "trqr") != string.Empty && checkANDtoken("trqr")) {
			performActions("tact");
		}
		switch (tipo) {
			case tp.the_alenabled :
				if (checkANDtoken("brqr")) {
					gC.gControl.itemTake(this, scrCtrl.lastGesture.StartPosition, scrCtrl.scenaBase.position, string.Empty);
					GameKeys.Seti(id, 0, "value");
					performActions();
					entSound.slPlay();
				} else {
					if (GameKeys.Value(id, "txt") != string.Empty) {
						gC.gControl.ttx.showText(babel.trd(GameKeys.Value(id, "txt")), "invback_faded");
					}
				}
				break;
			case tp.the_neutral :
				// The dest field names the close-up element to open; without one the tap does
				// nothing more.
				syladorVal = GameKeys.Value(id, "dest");
				if (string.IsNullOrEmpty(syladorVal)) {
					return;
				}
				if (checkANDtoken("brqr")) {
					performActions();
				}
				foreach (ente e in sC.enti) {
					if (e.id == syladorVal) {
						sC.actLayer = e.rende.sortingLayerID;
						sC.lastSelection = e;
						e.trn.localPosition = new Vector3(
							e.trn.localPosition.x,
							-1 * trn.root.position.y * 0.25f,
							e.trn.localPosition.z
						);
							cmlData tempData = GameKeys.GetFirstNodeOfType(e.id);
							tempData.Set("spos", trn.localPosition.ToString("f10"));
							// The close-up grows from this element's position to a height based on
							// the root y and the camera aspect: (aspect - 1.33) / 0.44 maps 1.33
							// to -0.3 and 1.77 to 2.25, and Lerp clamps outside that range; at
							// aspect 1.555 the offset is about 1.0.
							tempData.Set("epos", new Vector3(0, -1 * (trn.root.position.y + Mathf.Lerp(-0.3f, 2.25f, ((sC.cameraMain.aspect - 1.33f) / 0.44f))) * 0.25f, 0).ToString("f10"));
							sC.occluder.sortingOrder = 99;
							e.fade();
							e.BroadcastMessage("popped",  SendMessageOptions.DontRequireReceiver);
						break;
					}
				}
				break;
			case tp.the_pass :
				// Input stays blocked here while the transition scene given by load takes over;
				// the destination is passed through the "vuotadest" or "tunneldest" key.
				sC.noInput = true;
				performActions();
				entSound.slPlay();
				if (!isGate3D) {
					GameKeys.Set("vuotadest", GameKeys.Value(id, "dest"), "value");
					gC.gControl.load("vuota", scrCtrl);
				} else {
					GameKeys.Set("tunneldest", GameKeys.Value(id, "dest"), "value");
					gC.gControl.load("tunnel", scrCtrl);
				}
				break;
			case tp.the_lock :
				// A lock with no required item opens on tap; one that needs an item only shows its
				// txt message.
				if (GameKeys.isStringEmpty(id, "itr")) {
					entSound.slPlay();
					performActions();
				} else {
					if (GameKeys.Value(id, "txt") != string.Empty) {
						gC.gControl.ttx.showText(babel.trd(GameKeys.Value(id, "txt")), "invback_faded");
					}
				}
				break;
			case tp.the_hitem :
				gC.gControl.hitemtake(this, scrCtrl.lastGesture.StartPosition);
				GameKeys.Seti(id, 0, "value");
				entSound.slPlay();
				break;
			case tp.the_venabls :
				if (checkANDtoken("brqr")) {
					if (GameKeys.Value(id, "txt") != string.Empty) {
						gC.gControl.ttx.showText(babel.trd(GameKeys.Value(id, "txt")), "invback_faded");
					}
					performActions();
				} else if (GameKeys.Value(id, "btxt") != string.Empty) {
					gC.gControl.ttx.showText(babel.trd(GameKeys.Value(id, "btxt")), "invback_faded");
				}
				break;
			case tp.the_rotswap :
				if (!rotaswapNoRot) {
					StartCoroutine("doRotswapROT");
				}
				break;
		}
		return;
	}
	/// <summary>
	/// Turns the element 90 degrees over about 0.2 s on top of other sprites, then snaps the angle
	/// to a multiple of 90 to drop rounding drift, restores the stored sorting order and asks the
	/// parent to check the arrangement.
	/// </summary>
	IEnumerator doRotswapROT() {
		entRotSound.slPlay();
		float ro = trn.localEulerAngles.z;
		float re = ro + 90;
		rende.sortingOrder = 500;
		for (float i = 0; i <= 1; i += Time.deltaTime * 5) {
			trn.localEulerAngles = new Vector3(trn.localEulerAngles.x, trn.localEulerAngles.y, Mathf.Lerp(ro, re, i));
			yield return new WaitForEndOfFrame();
		}
		trn.localEulerAngles = new Vector3(trn.localEulerAngles.x, trn.localEulerAngles.y, re);
		ro = trn.localEulerAngles.z;
		if (ro > 360) {
			ro = ro - 360;
		}
		trn.localEulerAngles = new Vector3(trn.localEulerAngles.x, trn.localEulerAngles.y, Mathf.RoundToInt(ro / 90) * 90);
		rende.sortingOrder = GameKeys.Valuei(id, "olay");
		yield return new WaitForEndOfFrame();
		if (tipo == tp.the_rotswap) {
			trn.parent.SendMessage("checkROTSWAP", this, SendMessageOptions.DontRequireReceiver);
		}
		StopCoroutine("doRotswapROT");
	}
	/// <summary>
	/// Cancels a pending delayed close first so the close-up is not toggled a second time.
	/// </summary>
	public void tappedOut() {
		CancelInvoke("closeLastCloseUp");
		sC.actLayer = 0;
		fade();
	}
	/// <summary>
	/// Copies the optional posOff and posPOff vectors into sC, using zero when a field is empty;
	/// nothing changes when this id has no record.
	/// </summary>
	public void setIconaOff() {
		cmlData tempData = GameKeys.GetFirstNodeOfType(id);
		if (tempData != null) {
			if (tempData.String("posOff") != string.Empty) {
				sC.iconaOff = tempData.Vector("posOff");
			} else {
				sC.iconaOff = Vector3.zero;
			}
			if (tempData.String("posPOff") != string.Empty) {
				sC.iconaPivotOff = tempData.Vector("posPOff");
			} else {
				sC.iconaPivotOff = Vector3.zero;
			}
		}
	}
	/// <summary>
	/// Saves the current angle as rotOrg so doPosBack can turn back to it, then turns to the stored
	/// rotOff; only elements with ruotaInDrag rotate.
	/// </summary>
	public void alignRot() {
		if (!ruotaInDrag) {
			return;
		}
		GameKeys.Setf(id, trn.localEulerAngles.z, "rotOrg");
		StartCoroutine("doAlignRot");
	}
	IEnumerator doAlignRot() {
		float dRot = GameKeys.Valuef(id, "rotOff");
		Vector3 locEulAng = trn.localEulerAngles;
		for (float i = 0; i <= 1; i += Time.deltaTime * 5) {
			trn.localEulerAngles = new Vector3(locEulAng.x, locEulAng.y, Mathf.LerpAngle(locEulAng.z, dRot, i));
			yield return new WaitForEndOfFrame();
		}
		trn.localEulerAngles = new Vector3(locEulAng.x, locEulAng.y, dRot);
		yield return new WaitForEndOfFrame();
		StopCoroutine("doAlignRot");
	}
	/// <summary>
	/// Clears the carrier and, if this element sits in a container, empties that container and
	/// drops the back link. A mirrored element (x scale of -1) gets its crd and crdb tokens
	/// exchanged and its scale flipped back.
	/// </summary>
	public void posBack() {
		GameKeys.Set("carrier", string.Empty, "value");
		string toUpd = GameKeys.Value(id, "cont");
		if (toUpd != string.Empty) {
			GameKeys.Set(toUpd, string.Empty, "value");
			GameKeys.Set(toUpd, string.Empty, "bring");
			GameKeys.Set(id, string.Empty, "cont");
			if (trn.localScale.x == -1) {
				string tempString = GameKeys.Value(id, "crd");
				string tempStringb = GameKeys.Value(id, "crdb");
				GameKeys.Set(id, tempString, "crdb");
				GameKeys.Set(id, tempStringb, "crd");
				trn.localScale = new Vector3(trn.localScale.x * -1, trn.localScale.y, trn.localScale.z);
			}
		}
		StartCoroutine("doPosBack");
	}
	/// <summary>
	/// Animates back to opos with SmoothStep easing, taking about 0.33 s, or about 0.11 s when
	/// closer than 2 units. Nothing moves when opos has not been stored.
	/// </summary>
	IEnumerator doPosBack() {
		cmlData tempData = GameKeys.GetFirstNodeOfType(id);
		Vector3 spos = trn.localPosition;
		Vector3 locEulAng = trn.localEulerAngles;
		if (tempData != null && tempData.String("opos") != string.Empty) {
			Vector3 epos = tempData.Vector("opos");
			float dRot = tempData.Float("rotOrg");
			float mult = 3;
			if (Vector3.Distance(spos, epos) < 2) {
				mult = 9;
			}
			float idx;
			for (float i = 0; i <= 1; i += Time.deltaTime * mult) {
				idx = Mathf.SmoothStep(0, 1, i);
				trn.localPosition = Vector3.Lerp(spos, epos, idx);
				if (ruotaInDrag) {
					trn.localEulerAngles = new Vector3(locEulAng.x, locEulAng.y, Mathf.LerpAngle(locEulAng.z, dRot, i));
				}
				yield return new WaitForEndOfFrame();
			}
			entSound.slPlay();
			trn.localPosition = epos;
			if (ruotaInDrag) {
				trn.localEulerAngles = new Vector3(locEulAng.x, locEulAng.y, dRot);
			}
			rende.sortingOrder = GameKeys.Valuei(id, "olay");
			yield return new WaitForEndOfFrame();
			if (specialEnte != null) {
				specialEnte.rende.sortingOrder = GameKeys.Valuei(specialEnte.id, "olay");
				specialEnte = null;
			}
			
			if (tipo == tp.the_rotswap) {
				trn.parent.SendMessage("checkROTSWAP", this, SendMessageOptions.DontRequireReceiver);
			}
		}
		StopCoroutine("doPosBack");
	}
	/// <summary>
	/// The instance overload uses the partHere2 prefab; the static overloads below use partHere.
	/// Each copy is detached from any parent before showOut is called.
	/// </summary>
	public void standOut() {
		standOutP sof = Instantiate(gC.partHere2) as standOutP;
		sof.transform.parent = null;
		sof.showOut(this);
	}
	public static void standOut(Vector3 pos) {
		standOutP sof = Instantiate(gC.partHere) as standOutP;
		sof.transform.parent = null;
		sof.showOut(pos);
	}
	public static void standOutFromTo(slot from, ente to) {
		standOutP sof = Instantiate(gC.partHere) as standOutP;
		sof.transform.parent = null;
		sof.showOut(from, to);
	}
	public static void standOutFromTo(slot from, slot to) {
		standOutP sof = Instantiate(gC.partHere) as standOutP;
		sof.transform.parent = null;
		sof.showOut(from, to);
	}
	public static void standOutFromTo(ente from, ente to) {
		standOutP sof = Instantiate(gC.partHere) as standOutP;
		sof.transform.parent = null;
		sof.showOut(from, to);
	}
	public static void standOutFromToCombiner(slot from) {
		standOutP sof = Instantiate(gC.partHere) as standOutP;
		sof.transform.parent = null;
		sof.showOutToCombiner(from);
	}
	public void reveal(bool dir) {
		// Returns early because a coroutine cannot be started on an inactive object.
		if (!gameObject.activeInHierarchy) {
			return;
		}
		if (dir) {
			StartCoroutine("revealIn");
		} else {
			StartCoroutine("revealOut");
		}
	}
	/// <summary>
	/// The collider is enabled only after the sprite is fully opaque, so the element cannot be
	/// tapped while fading in.
	/// </summary>
	IEnumerator revealIn() {
		if (fspeed > 0) {
			rende.color = new Color(rende.color.r, rende.color.g, rende.color.b, 0);
			for (float i = 0; i <= 1; i += Time.deltaTime * fspeed) {
				rende.color = new Color(rende.color.r, rende.color.g, rende.color.b, i);
				yield return new WaitForEndOfFrame();
			}
		}
		rende.color = new Color(rende.color.r, rende.color.g, rende.color.b, 1);
		if (rende.collider2D) {
			rende.collider2D.enabled = true;
		}
		StopCoroutine("revealIn");
	}
	/// <summary>
	/// The collider is disabled first so the element cannot be tapped while fading, and the object
	/// is deactivated at the end.
	/// </summary>
	IEnumerator revealOut() {
		if (rende.collider2D) {
			rende.collider2D.enabled = false;
		}
		if (fspeed > 0) {
			rende.color = new Color(rende.color.r, rende.color.g, rende.color.b, 1);
			for (float i = 1; i >= 0; i -= Time.deltaTime * fspeed) {
				rende.color = new Color(rende.color.r, rende.color.g, rende.color.b, i);
				yield return new WaitForEndOfFrame();
			}
		}
		StopCoroutine("revealOut");
		rende.color = new Color(rende.color.r, rende.color.g, rende.color.b, 0);
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Blocks input until fader has finished.
	/// </summary>
	public void fade() {
		StartCoroutine("fader");
		sC.noInput = true;
	}
	/// <summary>
	/// Opens the close-up when its value is 0 and closes it otherwise, in about 0.5 s. Opening
	/// grows from scale 0.01 to 0.75 while the occluder reaches half alpha after the first third;
	/// closing reverses this. Afterwards value is flipped and spos and epos are swapped, so the
	/// next run moves back the other way.
	/// </summary>
	IEnumerator fader() {
		cmlData tempData = GameKeys.GetFirstNodeOfType(id);
		Vector3 spos = tempData.Vector("spos");
		Vector3 epos = tempData.Vector("epos");
		Vector3 sVec = 0.01f * Vector3.one;
		Vector3 eVec = 0.75f * Vector3.one;
		float idx, jdx;
		if (GameKeys.Valuei(id, "value") == 0) {
			entSound.slPlay();
			gC.gControl.playAppear();
			for (float i = 0; i <= 1; i += Time.deltaTime * 2) {
				idx = Mathf.SmoothStep(0, 1, i);
				jdx = Mathf.SmoothStep(0, 0.5f, i * 3);
				trn.localPosition = Vector3.Lerp(spos, epos, idx);
				trn.localScale = Vector3.Lerp(sVec, eVec, idx);
				sC.occluder.color = new Color(1, 1, 1, jdx);
				yield return new WaitForEndOfFrame();
			}
			sC.occluder.color = new Color(1, 1, 1, 0.5f);
			trn.localPosition = epos;
			trn.localScale = eVec;
			yield return new WaitForEndOfFrame();
			BroadcastMessage("popUpIn",  SendMessageOptions.DontRequireReceiver);
			trn.localPosition = epos;
			trn.localScale = eVec;
			yield return new WaitForEndOfFrame();
		} else {
			gC.gControl.playDisappear();
			gC.gControl.ttx.goAway();
			BroadcastMessage("popUpOut",  SendMessageOptions.DontRequireReceiver);
			for (float i = 1; i >= 0; i -= Time.deltaTime * 2) {
				idx = Mathf.SmoothStep(1, 0, i);
				jdx = Mathf.SmoothStep(0, 0.5f, i);
				trn.localPosition = Vector3.Lerp(spos, epos, idx);
				trn.localScale = Vector3.Lerp(eVec, sVec, idx);
				sC.occluder.color = new Color(1, 1, 1, jdx);
				yield return new WaitForEndOfFrame();
			}
			sC.occluder.color = new Color(1, 1, 1, 0);
			trn.localPosition = epos;
			trn.localScale = sVec;
			yield return new WaitForEndOfFrame();
		}
		// Once the close-up is shut (value 0 again), the occluder is sent behind the scene with
		// sortingOrder -1.
		GameKeys.Seti(id, (1 - GameKeys.Valuei(id, "value")), "value");
		GameKeys.Set(id, epos.ToString("f10"), "spos");
		GameKeys.Set(id, spos.ToString("f10"), "epos");
		if (GameKeys.Valuei(id, "value") == 0) {
			sC.occluder.sortingOrder = -1;
		}
		StopCoroutine("fader");
		sC.noInput = false;
		// The end actions in "eact" run after every open or close whose "erqr" requirements are
		// met.
		if (checkANDtoken("erqr")) {
			performActions("eact");
		}
	}
	/// <summary>
	/// Makes the same value flip and spos/epos swap as fader without animating, and moves the
	/// element to (100, 100, 100); the occluder and input blocking are left unchanged.
	/// </summary>
	public void quickCloseDown() {
		cmlData tempData = GameKeys.GetFirstNodeOfType(id);
		Vector3 spos = tempData.Vector("spos");
		Vector3 epos = tempData.Vector("epos");
		GameKeys.Seti(id, (1 - GameKeys.Valuei(id, "value")), "value");
		GameKeys.Set(id, epos.ToString("f10"),"spos");
		GameKeys.Set(id, spos.ToString("f10"), "epos");
		trn.localPosition = 100 * Vector3.one;
	}
}
