/*
 * Coordinates a memory matching game. Tiles register themselves, popped restores every registered
 * tile for a fresh round, and tiles report when they finish showing or hiding. gameTiles holds the
 * shown tiles; once two are shown they are taken if their ids match and hidden otherwise. When the
 * round list empties, finish plays and the token is set to 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static UDEA;

public class minigameMemoryMaster : MonoBehaviour {

	public string token;
	public AudioSource show;
	public AudioSource hide;
	public AudioSource take;
	public AudioSource finish;

	[HideInInspector]
	public float spd = 6f;
	public float hideDelay = 0.1f;
	[HideInInspector]
	public List<minigameMemoryPuls> gameTiles = new List<minigameMemoryPuls>();
	private List<minigameMemoryPuls> tiles = new List<minigameMemoryPuls>();
	private List<minigameMemoryPuls> orgTiles = new List<minigameMemoryPuls>();
	private int ix;

	private int takenID;

	public void complete(){
		if(GameKeys.Valuei(token, "value") == 0){
			// If tiles remain when complete is called they are taken one by one 0.1 s apart; each
			// Take calls removeMe, which calls complete again once the list is empty.
			if(tiles.Count > 0){
				StartCoroutine("takeAll");
			}else{
				finish.slPlay();
				GameKeys.Seti(token, 1, "value");
			}
		}
	}

	/// <summary>
	/// Walks backwards because each Take removes its tile from tiles through removeMe.
	/// </summary>
	IEnumerator takeAll(){
		for(ix = tiles.Count - 1; ix >= 0; ix --){
			tiles[ix].Take();
			yield return new WaitForSeconds(0.1f);
		}
		StopCoroutine("takeAll");
	}

	public void addMe(minigameMemoryPuls obj){
		if(!orgTiles.Contains(obj)) orgTiles.Add(obj);
	}

	public void removeMe(minigameMemoryPuls obj){
		tiles.Remove(obj);
		gameTiles.Remove(obj);		
		if(tiles.Count == 0){
			complete();
		}
	}

	public void tileShown(minigameMemoryPuls obj){
		if(!gameTiles.Contains(obj)) gameTiles.Add(obj);
		checkTiles();
	}

	public void tileHidden(minigameMemoryPuls obj){
		gameTiles.Remove(obj);
	}

	private void checkTiles(){
		// A mismatch hides every shown tile. A match takes every shown tile with the first tile's
		// id and hides the rest, again iterating backwards since Take removes the tile from
		// gameTiles.
		if(gameTiles.Count >= 2){
			if(gameTiles[0].id != gameTiles[1].id){
				for(ix = 0; ix < gameTiles.Count; ix ++){
					gameTiles[ix].Hide();
				}
			}else{
				takenID = gameTiles[0].id;
				for(ix = gameTiles.Count - 1; ix >= 0; ix --){
					if(gameTiles[ix].id == takenID){
						gameTiles[ix].Take();
					}else{
						gameTiles[ix].Hide();
					}
				}
			}
		}
	}

	public void popped(){
		if(GameKeys.Valuei(token, "value") == 0){
			StopCoroutine("takeAll");
			// tiles is refilled only here, from the registered tiles.
			tiles.Clear();
			orgTiles.ForEach(delegate (minigameMemoryPuls obj){
				tiles.Add(obj);
			});
			gameTiles.Clear();
			tiles.ForEach(delegate (minigameMemoryPuls obj){
				obj.preparati();
			});
		}
	}
}
