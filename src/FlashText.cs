using UnityEngine;
using UnityEngine.UI;

public class FlashText : MonoBehaviour {

	private Text startText;
	bool goingDown = true;
	// Use this for initialization
	void Start () {
		startText = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
		// Alpha moves 0.1 per frame between about 0.1 and 0.9, so flashing speed depends on frame
		// rate.
		if(startText.color.a > .1f && goingDown) {
			startText.color -= new Color(0,0,0,.1f);
			if(startText.color.a < .1f) {
				goingDown = false;
			}
		} else {
			startText.color += new Color(0,0,0,.1f);
			if(startText.color.a > .9f) {
				goingDown = true;
			}
		}
	}
}
