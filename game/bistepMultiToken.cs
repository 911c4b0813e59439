using UnityEngine;

/// <summary>
/// Writes game keys in two batches. stepA sets field campoA[i] of key nomeA[i] to valoreA[i], and
/// stepB does the same with the B arrays. Each campo and valore array needs at least as many
/// entries as its nome array.
/// </summary>
public class bistepMultiToken : MonoBehaviour {
    public string[] nomeA;
    public string[] campoA;
    public string[] valoreA;
    public string[] nomeB;
    public string[] campoB;
    public string[] valoreB;

    void stepA() {
        for (int i = 0; i < nomeA.Length; i++) {
            UDEA.GameKeys.Set(nomeA[i], valoreA[i], campoA[i]);
        }
    }
    void stepB() {
        for (int i = 0; i < nomeB.Length; i++) {
            UDEA.GameKeys.Set(nomeB[i], valoreB[i], campoB[i]);
        }
    }
}
