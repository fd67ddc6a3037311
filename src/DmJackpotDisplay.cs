/*
 * Shows a long value as digit sprites with thousands separators. It hides every digit and comma
 * sprite, then fills numberSprites from the least significant digit upward.
 */
using UnityEngine;

public class DmJackpotDisplay : MonoBehaviour {
	public UI2DSprite[] numberSprites;
	public Sprite[] numberSources;
	public UI2DSprite[] commaSprites;

	public void SetNumber(long number) {
		foreach(UI2DSprite s in numberSprites) {
			s.gameObject.SetActive(false);
		}
		
		foreach(UI2DSprite s in commaSprites) {
			s.gameObject.SetActive(false);
		}

		string numString = number.ToString();
		for(int i = 0; i < numString.Length; i++) {
			char digitChar = numString[numString.Length-1-i];
			int digit = int.Parse(digitChar.ToString());
			numberSprites[i].gameObject.SetActive(true);
			numberSprites[i].sprite2D = numberSources[digit];
			// A comma turns on before every third digit. For 1234567, i = 3 lights commaSprites[0]
			// and i = 6 lights commaSprites[1].
			if(i%3==0 && i > 0) {
				commaSprites[i/3-1].gameObject.SetActive(true);
			}
		}
	}
}
