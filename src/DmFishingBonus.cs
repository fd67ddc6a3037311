/*
 * Shows a number as digit sprites. All sprites are hidden first, then one sprite per digit is
 * shown, least significant digit first. Each shown sprite fades to transparent over 0.9 s after a
 * 0.3 s delay, and the group is shifted by digit count.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class DmFishingBonus : MonoBehaviour
{
	public Vector3 initialPosition;

	public Transform offset = null;
	public SpriteRenderer[] numberSprites = null;
	public Sprite[] numberSources = null;

    public void SetNumber(int number, Vector3 position)
    {
        foreach (SpriteRenderer spriteRenderer in this.numberSprites)
        {
			spriteRenderer.gameObject.SetActive(false);
        }

        String numberString = number.ToString();

		int len = numberString.Length;
        for (int i = 0; i < numberString.Length; ++i)
        {
            // Reads from the right. Example: 42 puts "2" in numberSprites[0] and "4" in [1], and
            // the x shift is (5 - 2) * 0.2 = 0.6 to the left.
            int n = int.Parse(numberString[len - 1 - i].ToString());
            this.numberSprites[i].gameObject.SetActive(true);
            this.numberSprites[i].sprite = this.numberSources[n];
            this.numberSprites[i].DOColor(new Color(1, 1, 1, 0), 0.9f).SetDelay(0.3f);
            this.numberSprites[i].color = Color.white;
        }

		var offsetPos = this.initialPosition;
		offsetPos.x -= (5 - len) * 0.2f;
		this.offset.position = position + offsetPos;
    }
}
