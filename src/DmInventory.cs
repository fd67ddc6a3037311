using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each item list pairs by index with its price list; the same index means the same item.
/// </summary>
[Serializable]
public class DmAvatarInventoryDesc
{
    // Index, Sprite Resource, Price
    public List<Sprite> clothes; //옷입기 메뉴의 리소스               //옷을 입혔을때의 리소스
    public List<Sprite> expendables; //신발걸치기 메뉴의 리소스       //신발을 신겼을때의 리소스
    public List<Sprite> jewelry; //머리카락올리기

    public List<Sprite> putOnClothes; //상점의 오른쪽리소스
    public List<Sprite> putOnExpendables; //상점의 오른쪽리소스
    public List<Sprite> putOnJewelry; //상점의 오른쪽리소스

    public List<int> clothesPrices;      //가격
    public List<int> expendablesPrices;
    public List<int> jewelryPrices;
}

[Serializable]
public class DmAvatarInventoryData
{
    /// <summary>
    /// Holds three underwear sheets; clothes are drawn over these through their alpha mask.
    /// </summary>
    public List<Sprite> underwearSheets;  //팬티만, 바지, 셔츠 3개의 다른 속옷  
    public List<Sprite> clothes; //옷입기 메뉴의 리소스, 투명값마스크가 있으므로 속옷 위에 나옴
    public List<Sprite> expendables; //신발걸치기 메뉴의 리소스      
    public List<Sprite> jewelry; //머리카락올리기

    public List<Sprite> putonSheets1;  //입혓을때 해당하는 스프라이트 시야1
    public List<Sprite> putonSheets2;
    public List<Sprite> putonSheets3;

    public List<int> priceClothes;
    public List<int> bonusClothes;
}
