using UnityEngine;
using System.Collections;


/// <summary>
/// Music player with crossfades on beat boundaries; the last AudioSource on the object is kept for
/// comments, the others are music channels.
/// </summary>
public class musicManager : MonoBehaviour 
{
	
	[System.Serializable]
	public class brani
	{
		public AudioClip clip;
		public int bpm;
		public int misura;   //per sincronizzare il cambio canzone
		public float percVolume;
		[HideInInspector]
		public int beat;    //numero di campionamenti che rappresentano un ciclo di beat

		public void calculate()
		{
			// Per-beat sample span: clip samples divided by bpm, times misura. Example: 10 s at
			// 44100 Hz, bpm 120, misura 4 gives 3675 * 4 = 14700.
			beat = (int)((clip.length * clip.frequency)/bpm) * misura;
		}
		
	}
	
	public bool dontDestroy = true;  //musicmanager non distrutto se non in scena loader
	public int firstStart = -1;      //primo pezzo musicale da far partire
	public brani[] clips = new brani[1];  //playlist
	
	[HideInInspector]
	public bool hasBegun;  //se ha iniziato a suonare
	
	//played per effetti sonori
	[HideInInspector]
	public float sfxVol;  //volume %
	[HideInInspector]
	public string ling;
	
	//sorgenti audio caricate
	AudioSource[] sorgenti; //array di tutte le sorgenti sul musicMan e gmcomment
	
	int idx;//navig array
	
	int sorgAtt;//sorgente di canale musicale corrente        
	int sorgOld; //sorgente di canale musicale da cui si cambia
	
	int clipAtt; //taccia che sta girando attualmente
	
	int beatCorrente;  //valore di controllo di un beat per il passaggio al prossimo
	
	float musVol;//memo vol globale musica
	float minVol; //min vol fade
	
	float inx; //start fade
	
	bool canFade; //start
	
	
	// Use this for initialization
		
	void Awake()        
	{
		
		if(dontDestroy)                        
		{
			DontDestroyOnLoad(transform);  //stoppo distruzione se attivo
		}
		
		// At least two AudioSources are assumed: one or more music channels plus the final comment
		// channel.
		sorgenti = GetComponents<AudioSource>();  //riprendo sorgenti
		
		sorgenti[sorgenti.Length-1].loop = false;  //eccezione sorgente comment non deve fare loop all'infinito		
		// -1 means no channel is playing yet; calls that index sorgAtt before playback has started
		// would fail.
		sorgAtt = - 1; //setto l'attiva e quella del cambio a vuoto per primo giro
		
		clearAll(); //azzero le eventuali sorgenti assegnate
		Calculation(); //calcola tutto per i brani da riprodurre
		
		canFade = true;
		
		hasBegun = false;
	}
	
	
	//music volume
	public void setMusicVolume(float volnew)   //setto volume dall'esterno, salvo e aggiusto se in riproduzione
	{
		musVol = volnew;

		// Applies the new volume to the playing channel right away, scaled by the track's own
		// percentage; before the music has begun playSorg applies it.
		if(sorgAtt >= 0)
			sorgenti[sorgAtt].volume = musVol * clips[clipAtt].percVolume; //riproducendo aggiusto
	}
	
	public float getMusicVolume()   //ritorna dato memo volume generale musica
	{
		return musVol;
	}

	public void setMusicVolumeOnly(float volnew)   //setto volume dall'esterno, salvo e aggiusto se in riproduzione 
	{
		musVol = volnew;
	}
	
	//begin all
	public void beginPlay()
	{
		if(firstStart >= 0 && firstStart < clips.Length)
		{
			playSorg(firstStart);
		}
	}
	
	
	//musica solo pause
	public void mPause()   
	{
		// canFade makes fades exclusive; a pause request during another fade is ignored.
		if(canFade && sorgenti[sorgAtt].isPlaying)
		{
			StartCoroutine("doMPause");
		}
	}
	
	IEnumerator doMPause()
	{
		canFade = false;
		
		// Volume ramps down to minVol over about one second, then the channel pauses.
		for(inx=0f;inx<=1f;inx+=Time.deltaTime)  //abbasso il volume fino alla pausa
		{
			
			sorgenti[sorgAtt].volume = Mathf.Lerp(clips[clipAtt].percVolume * musVol,minVol,inx);
			yield return new WaitForEndOfFrame();
		}
		
		sorgenti[sorgAtt].Pause();
		
		canFade = true;
		
		StopCoroutine("doMPause");
	}
	
	
	//musica solo continua
	public void mContinue()   
	{
		if(canFade && !sorgenti[sorgAtt].isPlaying)
		{
			StartCoroutine("doMContinue");
		}
	}
	
	IEnumerator doMContinue()
	{
		canFade = false;
		
		sorgenti[sorgAtt].volume = minVol;
		sorgenti[sorgAtt].Play();
		
		for(inx=0f;inx<=1f;inx+=Time.deltaTime)  //riporto su il volume
		{
			
			sorgenti[sorgAtt].volume = Mathf.Lerp(minVol,clips[clipAtt].percVolume * musVol,inx);
			
			
			yield return new WaitForEndOfFrame();
		}
		
		// The loop stops just short of 1, so the full volume is set at the end.
		sorgenti[sorgAtt].volume = clips[clipAtt].percVolume * musVol;
		canFade = true;
		
		StopCoroutine("doMContinue");
	}
	
	//musica sync a beat- passaggio a taccia diversa su count finale uno
	public void mGetin(int newClip,bool comment=false)
	{
		// Ignored during a fade, for the track already playing, or for an index past the playlist.
		if(!canFade || newClip == clipAtt || newClip > clips.Length - 1){return;}
		
		if(!sorgenti[sorgAtt].isPlaying)
		{
			StartCoroutine("doMContinue");
		}
		
		canFade = false;
		// Beat index now; the coroutine waits for it to change so the switch falls on the next
		// beat.
		beatCorrente = sorgenti[sorgAtt].timeSamples/clips[clipAtt].beat;  //counto il numero di sample
		
		if(!comment)  // se non devo triggere il canale dei commenti
		{
			if(UDEA.GameKeys != null)
			{
				// The state is updated only for music changes, not comments, so loading a save
				// resumes the right track.
				UDEA.GameKeys.Seti("currentmusic",newClip);
			}
			
			StartCoroutine("doMGetin",newClip); //comincio a far partire una nuova traccia
		}
		else   //se ha triggerato il commento
		{
			StartCoroutine("doMGetinComment",newClip);
		}
	}
	
	/// <summary>
	/// Switches at once without waiting for a beat; the old channel is silenced and stopped.
	/// </summary>
	public void mGetinNow(int newClip)
	{
		if(!canFade || newClip == clipAtt || newClip > clips.Length - 1){return;}
		
		if(!sorgenti[sorgAtt].isPlaying)
		{
			StartCoroutine("doMContinue");
		}
		
		canFade = false;
		beatCorrente = sorgenti[sorgAtt].timeSamples/clips[clipAtt].beat;  //counto il numero di sample
		
		if(UDEA.GameKeys != null)
		{
			UDEA.GameKeys.Seti("currentmusic",newClip);
		}
		
		sorgOld = sorgAtt;
		
		playSorg(newClip);
		
		sorgenti[sorgOld].volume = minVol;
		stopSorg(sorgOld);
		
		canFade = true;
	}
	
	//musica sync a su hit fine- viene triggerata dal primo evento nella sequenza di commenti
	IEnumerator doMGetin(int nClip)
	{
		// Poll every frame until playback crosses into the next beat.
		while((sorgenti[sorgAtt].timeSamples/clips[clipAtt].beat) == beatCorrente)  //controllo attende il passaggio al prossimo beat
		{
			
			yield return 0;
		}
		
		sorgOld = sorgAtt;
		
		playSorg(nClip);
		
		// Fade starts from the old channel's current volume, so a partly faded track does not
		// jump.
		float oldVol = sorgenti[sorgOld].volume;
		
		for(inx=0f;inx<=1f;inx+=Time.deltaTime)  //sfumo la traccia precedente
		{
			sorgenti[sorgOld].volume = Mathf.Lerp(oldVol,minVol,inx);
			yield return new WaitForEndOfFrame();
		}
		
		stopSorg(sorgOld);
		
		canFade = true;
		
		StopCoroutine("doMGetin");
	}
	
	
	//musica sync a beat su parte prima- viene triggerata senza commenti
	IEnumerator doMGetinComment(int nClip)
	{
		
		while((sorgenti[sorgAtt].timeSamples/clips[clipAtt].beat) == beatCorrente)  //controllo attende il passaggio al prossimo beat
		{
			
			yield return 0;
		}
		
		// Comments play on the dedicated last channel, and the current music keeps running.
		playSorg(nClip,true);
		
		
		canFade = true;
		
		StopCoroutine("doMGetinComment");
	}	
	
	
	//parte sorgente su base
	void playSorg(int val,bool comment = false)
	{
		int idx;
		
		if(!comment)   //eseguo un musicpath
		{
			// Music goes to a free channel, and that channel becomes the active one.
			idx = sorgAtt = chanAvail();  //sorgente attiva sulla corrente e si assegna quella disponibile
			clipAtt = val;
		}
		else                           //eseguo un comment
		{
			idx = sorgenti.Length-1; 
		}
		
		sorgenti[idx].clip = clips[val].clip;
		sorgenti[idx].volume = (musVol * clips[val].percVolume); //in automatico volume dell'intero sistema musicale viene settato a 1
		
		sorgenti[idx].Play(); //avvia il brano
		
		hasBegun = true;
	}
	
	//stoppa sorgente specifica
	void stopSorg(int val)
	{
		sorgenti[val].volume = minVol;
		sorgenti[val].Stop();
		sorgenti[val].clip = null;
	}
	
	//azzera tutte le sorgenti- eccetto commenti
	void clearAll()
	{
		idx = 0;
		// All channels are cleared here, the comment channel included.
		while(idx < sorgenti.Length)  //elimino canali precedenti eccetto di quello per i commenti
		{
			
			sorgenti[idx].clip = null;
			
			idx++;
		}	
	}
	
	//calcola il calcolabile in chiaro
	void Calculation()
	{
		idx = 0;
		while(idx < clips.Length)  //converti in chiaro valori musicali
		{
			clips[idx].calculate();
			idx ++;
		}		
	}
	
	
	int chanAvail() //ritorna sorgente disponibile
		{
			int res = - 1;
			
			idx = 0;
			// The last source is skipped so music never takes the comment channel.
			while(idx < sorgenti.Length - 1)  //ci sono canali liberi? tranne quello dei commenti
			{
				if(sorgenti[idx].clip == null)
				{
					res = idx;
					break;
				}
				idx ++;
			}
			
			
			// With no free channel, the one being left is stopped and reused.
			if(res == -1)  //eseguito se non ci sono canali liberi  e attivo per il passaggio
			{
				stopSorg(sorgOld);
				res = sorgOld;
			}
			
			return res;
		}		
}
