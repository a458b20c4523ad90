/*
 * Recolors the attached UI image with a random opaque color once per second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PartyColorSwitcher : MonoBehaviour {

    Image image;

    Random r;
    Color c;

	// Use this for initialization
	void Start () {
        image = GetComponent<Image>();
        StartCoroutine("Show");
	}

    public IEnumerator Show() {
        while (true) {
            c = new Color(Random.value, Random.value, Random.value);
            image.color = c;
            yield return new WaitForSeconds(1f);
        }
    }
}
