using UnityEngine;
using System.IO;

// The solvent minigame's picture: dragging over it dissolves its top layer (pixels turn transparent within
// raggio). salvaPic keeps the picture in its own saveme file before each save; when the scene starts again the
// picture is restored from it.
public class effettoSolvente : MonoBehaviour {

	public Texture2D pic;
	public int raggio = 12;

	private Renderer rende;

	string nomeFile { get { return "solvente_" + name; } }

	void Start(){
		rende = GetComponent<Renderer>();
		if(File.Exists(Path.Combine(saveme.GetPath(), nomeFile + saveme.GetFileExtension()))){
			saveme.ClearAll();
			saveme.LoadFile(nomeFile, false);
			Texture2D salvata = saveme.GetData<Texture2D>("pic", 0);
			saveme.ClearAll();
			if(salvata != null && salvata.width == pic.width && salvata.height == pic.height){
				pic.SetPixels(salvata.GetPixels());
				pic.Apply();
			}
		}
		sC.cameraMain.GetComponent<DragRecognizer>().OnGesture += OnDrag;
		gC.gControl.AbbandonaScena += OnLeaveScene;
	}

	public void salvaPic(){
		saveme.ClearAll();
		saveme.AddData<Texture2D>(pic, "pic", 0);
		saveme.SaveFile(nomeFile, false);
		saveme.ClearAll();
	}

	public void OnDrag(DragGesture gesture){
		if(gesture.Phase == ContinuousGesturePhase.Ended){
			sC.minigameDrag = false;
			return;
		}
		if(sC.noInput || gC.overlayOps || gC.guiOps) return;
		Vector3 p = sC.cameraMain.ScreenToWorldPoint(gesture.Position);
		Bounds b = rende.bounds;
		if(p.x < b.min.x || p.x > b.max.x || p.y < b.min.y || p.y > b.max.y) return;
		sC.minigameDrag = true;
		int cx = (int)((p.x - b.min.x) / b.size.x * pic.width);
		int cy = (int)((p.y - b.min.y) / b.size.y * pic.height);
		Color[] px = pic.GetPixels();
		for(int y = Mathf.Max(0, cy - raggio); y <= Mathf.Min(pic.height - 1, cy + raggio); y++){
			for(int x = Mathf.Max(0, cx - raggio); x <= Mathf.Min(pic.width - 1, cx + raggio); x++){
				if((x - cx) * (x - cx) + (y - cy) * (y - cy) <= raggio * raggio) px[y * pic.width + x].a = 0f;
			}
		}
		pic.SetPixels(px);
		pic.Apply();
	}

	public void OnLeaveScene(object source, UDEAEvent e){
		sC.cameraMain.GetComponent<DragRecognizer>().OnGesture -= OnDrag;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
		sC.minigameDrag = false;
	}
}
