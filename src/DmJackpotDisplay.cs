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
			char num = numString[numString.Length-1-i];
			int nInt = int.Parse(num.ToString());
			numberSprites[i].gameObject.SetActive(true);
			numberSprites[i].sprite2D = numberSources[nInt];
			if(i%3==0 && i > 0) {
				commaSprites[i/3-1].gameObject.SetActive(true);
			}
		}
	}
}
