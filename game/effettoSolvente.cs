using UnityEngine;
using System.IO;

/// <summary>
/// The solvent minigame's picture: salvaPic keeps it in its own saveme file before each save, and when the scene
/// starts again the picture is restored from it.
/// </summary>
public class effettoSolvente : MonoBehaviour {

	public Texture2D pic;

	string nomeFile { get { return "solvente_" + name; } }

	void Start(){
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
	}

	/// <summary>
	/// Writes the picture to the saveme file; gC calls it before a save.
	/// </summary>
	public void salvaPic(){
		saveme.ClearAll();
		saveme.AddData<Texture2D>(pic, "pic", 0);
		saveme.SaveFile(nomeFile, false);
		saveme.ClearAll();
	}
}
