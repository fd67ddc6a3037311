/*
 * Symbol ids 0 to 9 for the slot reels. Each constant is also the index of its display name in
 * SYMBOL_NAMES, so the array order must match the constants.
 */
using UnityEngine;

public static class Dm {
    public const int CHERRY = 0;
    public const int ORANGE = 1;
    public const int WATERMELON = 2;
    public const int BELL = 3;
    public const int GREEN_FISH = 4;
    public const int BLUE_FISH = 5;
    public const int RED_FISH = 6;
    public const int SEVEN = 7;
    public const int BARS = 8;
    public const int GOLD_FISH = 9;

    public static readonly string[] SYMBOL_NAMES = {
        "Cherry", "Orange", "Watermelon", "Bell", "GreenFish", "BlueFish", "RedFish", "Seven", "Bars", "GoldFish",
    };
}
