/*
 * Judges a timed run of four wpWalker pieces. Walkers call Arrived at the end of a forward run and
 * resetButton at the end of a return run, and wpstarter calls reset before each run. The run
 * completes only when four distinct walkers arrive within tempoMinimo seconds of the earliest one;
 * otherwise every walker is sent back.
 */
using UnityEngine;
using System.Collections.Generic;

public class wpMaster : MonoBehaviour {
    [HideInInspector] public bool noClick;
    [HideInInspector] public Transform granpa;
    public float tempoMinimo = 1;
    public SpriteRenderer startButton;
    public SpriteRenderer startButtonb;

    public AudioSource urto;
    public AudioSource completo;
    public AudioSource blocco;
    
    private List<wpWalker> amuleti = new List<wpWalker>();
    private List<wpWalker> endrunner = new List<wpWalker>();
    private List<float> tempo = new List<float>();
    private List<float> zona = new List<float>();

    private float primo, now;
    private Transform trn;
    private float idx;
	
    void Start()
    {
        trn = transform;
        granpa = trn.parent;
        reset();
        endrunner.Clear();
    }
    
    //popup handlers
    public void popUpIn()
    {
        noClick = false;
        endrunner.Clear();
        sC.noPinch = true;
    }
    public void popUpOut()
    {
        noClick = true;
        sC.noPinch = false;
    }

    public void Arrived(wpWalker elem, bool loser = false)
    {
        if (!amuleti.Contains(elem)) {
            amuleti.Add(elem);
            // A loser's time is scaled by 100 so it falls outside the window; 10.5 s is recorded
            // as 1050.
            if (loser) now = Time.time * 100;
            else now = Time.time;
            if (now < primo) primo = now;
            tempo.Add(now);
        }
        if (amuleti.Count == 4) {
            // With primo 10 and tempoMinimo 1, arrivals at 10, 10.4, 10.9 and 11.2 keep three
            // times, so all walkers reset.
            zona = tempo.FindAll(p => p <= primo + tempoMinimo);
            if (zona.Count == 4) {
                gameCompletato();               
            }
            else {
                amuleti.ForEach(obj=>{
                    obj.reset();
                });
            }
        }
    }

    public void gameCompletato()
    {
        completo.slPlay();
        UDEA.GameKeys.Set("minigame_altare_completato", "1", "value");
    }

    public void resetButton(wpWalker elem)
    {
        if(!endrunner.Contains(elem)) endrunner.Add(elem);
        // Once all four have come back, the start button sprite returns and a new run may begin.
        if (endrunner.Count == 4) {
            startButton.enabled = true;
            startButtonb.enabled = false;
            endrunner.Clear();
            reset();
            noClick = false;
        }
    }

    public void reset()
    {
        amuleti.Clear();
        tempo.Clear();
        zona.Clear();
        // Infinity lets the first arrival become primo.
        primo = Mathf.Infinity;
        now = 0.0f;
    }
}
