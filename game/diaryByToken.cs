using UnityEngine;

public class diaryByToken : MonoBehaviour {
    public string chiave;
    public string campo;
    public string valore;
    public string chiaveControllo;
    public string campoControllo;
    public string pagDiarioA;
    public string pagDiarioB;
    public float delay;

	// Use this for initialization
	void Start () {
		// Runs only when every field but pagDiarioB is filled, the key matches valore, and the control field is
		// still "0", so each page is added only once.
		if((chiave != string.Empty) && campo != string.Empty &&
		   valore != string.Empty && chiaveControllo != string.Empty &&
		   campoControllo != string.Empty && pagDiarioA != string.Empty &&
		   (UDEA.GameKeys.Value(chiave,campo)==valore) &&
		   (UDEA.GameKeys.Value(chiaveControllo,campoControllo)=="0") )
		{
			Invoke("azioneDiario", delay);
		}
	}
	
	void azioneDiario()
	{
		gC.gControl.addToDiary(pagDiarioA);
		if(pagDiarioB != string.Empty)
			gC.gControl.addToDiary(pagDiarioB);
		// The control field is set to "1" so the pages are not added again on later starts.
		UDEA.GameKeys.Set(chiaveControllo, "1", campoControllo);
		CancelInvoke("azioneDiario");
	}
	
}
