/*
 * Builds and animates one reel column of symbol GameObjects. CreateReelSymbols offsets the reel
 * and fills it with reelHeight symbols. SpinReel sets how many one-symbol steps to run, and each
 * DOTween step shifts the list: the last entry is destroyed and a new top symbol is inserted at
 * the front. When the count runs out, a final eased step plays with the stop sound, then one more
 * shift, and JSlot.DoneReelSpinning is told. During the last symbolCount steps, symbols come from
 * slot.suppliedResult when enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class JSlotReel : MonoBehaviour
{
    public int reelIndex = 0;
    public int symbolCount = 3;    
    public float speed = 1;    
    public bool stopped = false;
    public List<GameObject> symbols = new List<GameObject>(16);
    public List<Transform> symbolsParents = new List<Transform>(16);
    public List<Transform> symbolsChildren = new List<Transform>(16);
    /// <summary>
    /// Running totals of symbol weights built by CacheSymbolFrequency; totalFrequency is the last
    /// entry.
    /// </summary>
    List<int> cumulativeFrequencyList = new List<int>();
    int totalFrequency = 0;
    public float symbolWidth = 0.0f;
    public float symbolHeight = 0.0f;
    public float reelPadding = 0.0f;
    /// <summary>
    /// Visible rows plus one extra row above and one below.
    /// </summary>
    int reelHeight = 0;

    JSlot slot;
    bool anticipation = false;
    /// <summary>
    /// One-symbol steps left in the current spin.
    /// </summary>
    public int symbolSpinRemaining = 0;

    float tempSpinTimer = 0.0f;

    void Update()
    {
        if (!stopped)
            tempSpinTimer += Time.deltaTime;
    }

    /// <summary>
    /// Example: with reelHeight 5, list index 1 is rebuilt at slot 3, counting slots from the
    /// bottom.
    /// </summary>
    public void SetSymbols(int lineOneBased, int symbolIndex)
    {
        DestroySymbol(lineOneBased);
        // List index 0 is the top row, the highest slot index.
        symbols[lineOneBased] = CreateSymbol(reelHeight - 1 - lineOneBased, symbolIndex);
    }
   
    /// <summary>
    /// Example: weights 3, 1, 2 give cumulative totals 3, 4, 6 and a totalFrequency of 6. Each
    /// weight comes from reelFrequencies for this reel when that symbol's info sets
    /// perReelFrequency. symbolInfoList is padded with defaults first, so index i always exists.
    /// </summary>
    void CacheSymbolFrequency()
    {
        cumulativeFrequencyList.Clear();
        totalFrequency = 0;

        for (int i = 0; i < slot.symbolFrequencies.Count; i++)
        {
            while (slot.symbolInfoList.Count <= i)
            {
                slot.symbolInfoList.Add(new JSlotSymbolInfo());
            }

            var symbolInfo = slot.symbolInfoList[i];
            if (symbolInfo.perReelFrequency)
            {
                totalFrequency += slot.reelFrequencies[i].freq[reelIndex];
            }
            else
            {
                totalFrequency += slot.symbolFrequencies[i];
            }

            cumulativeFrequencyList.Add(totalFrequency);
        }   

    }
    
    public void CreateReelSymbols()
    {
        slot = transform.parent.gameObject.GetComponent<JSlot>();
        reelHeight = slot.reelHeight + 2;
        
        // The padding percent scales the height; example: a symbolHeight of 1 at 110 percent gives
        // 1.1.
        symbolHeight = slot.symbolHeight * slot.verticalSymbolPaddingPercent * 0.01f;

        reelPadding = slot.symbolWidth * slot.horizontalSymbolPaddingPercent / 100;
        float x = reelIndex * reelPadding;
        this.transform.localPosition = new Vector3(x, 0, 0);

        // Slots are created bottom-up, and each is inserted at the front, so list index 0 ends up
        // as the highest slot.
        for (int i = 0; i < reelHeight; i++)
        {
            CreateSymbolInQueue(i);
        }        
    }

    GameObject CreateSymbol(int slotIndex, int symbolIndex)
    {
        GameObject symbol = null;
        if (slot.usePool)
        {
        }
        else
        {            
            symbol = GameObject.Instantiate<GameObject>(slot.symbolPrefabs[symbolIndex]);
            symbol.SetActive(true);
            var symbolComponent = symbol.GetComponent<JSlotSymbol>();
            symbolComponent.symbolIndex = symbolIndex;
            symbol.transform.localScale = Vector3.one;
        }

        symbol.transform.parent = this.transform;
        // Subtracting the reel's own y cancels how far the reel has scrolled, so slotIndex maps to
        // a fixed height in the parent's frame.
        float posY = slotIndex * symbolHeight - transform.localPosition.y;
        symbol.transform.localPosition = new Vector3(0, posY, 0);

        return symbol;
    }



    void CreateSymbolInQueue(int slotIndex)
    {
        int symbolIndex = GetSymbolIndex();
        GameObject symbol = CreateSymbol(slotIndex, symbolIndex);
        symbols.Insert(0, symbol);
    }

    void DestroySymbol(int listIndex)
    {
        GameObject.Destroy(symbols[listIndex]);
        symbols[listIndex] = null;
    }

    int GetSymbolIndex()
    {
        int symbolIndex;

        // Example: with symbolCount 3, the remaining counts 3, 2 and 1 read supplied rows 2, 1 and
        // 0 for this reel.
        if (slot.useSuppliedResult && symbolSpinRemaining > 0 && symbolSpinRemaining <= symbolCount)
        {                        
            symbolIndex = slot.suppliedResult[symbolSpinRemaining-1, reelIndex];
        }
        else
        {
            symbolIndex = GetRandomSymbol();
        }            

        return symbolIndex;
    }

    public int GetRandomSymbol()
    {        
        int min = 0;
        int max = slot.symbolPrefabs.Count;
        
        // The int overload excludes max, so every prefab index from 0 to Count-1 is equally
        // likely.
        return UnityEngine.Random.Range(min, max);        
    }
    
    public void SpinReel(float spinTime)
    {
        tempSpinTimer = 0.0f;
        stopped = false;
        speed = slot.spinningSpeed;
        // Example: spinTime 2 at speed 0.1 gives 20 steps, cut to 70 percent, which is 14.
        symbolSpinRemaining = (int)(spinTime / speed);
        symbolSpinRemaining = (symbolSpinRemaining * 70) / 100;
        SpinReelOneStep();
    }

    public void SnapReel()
    {

    }

    void SpinReelOneStep()
    {
        // Moves down by one symbol height relative to the current position, taking speed seconds.
        transform.DOLocalMoveY(-symbolHeight, speed).SetRelative(true).SetEase(Ease.OutSine).OnComplete(OnNextSymbol);
    }

    void OnNextSymbol()
    {
        QueueSymbol();

        symbolSpinRemaining--;
        // A spin that starts at 0 steps still runs one step, then drops to -1 and stops.
        stopped = symbolSpinRemaining <= 0;
        if (!stopped)
            SpinReelOneStep();
        else
        {
            // The final step uses the slot's ease and time, and its completion shifts once more
            // and reports the stop.
            transform.DOLocalMoveY(-symbolHeight, slot.easeOutTime).SetRelative(true).SetEase(slot.reelEase).OnComplete(OnReelStopped);
            PlayReelStopAudio();
        }             
    }
       
    void QueueSymbol()
    {
        // Removes the bottom entry and adds a fresh symbol at the top slot, keeping the list
        // length at reelHeight.
        int index = symbols.Count - 1;        
        GameObject.Destroy(symbols[index]);
        symbols.RemoveAt(index);                    
        CreateSymbolInQueue(reelHeight - 1);
    }

    void FinishSpinning()
    {

    }

    void PlayReelStopAudio()
    {        
        slot.content.reelStopAudio.Play();
    }

    void OnReelStopped()
    {
        QueueSymbol();
        slot.DoneReelSpinning(reelIndex);        
    }

    void CheckScatterLanded()
    {

    }

    void CalculateInlineScatter()
    {
    }   

    GameObject GetFromPool(int symbolIndex)
    {
        return null;
    }

    void ReturnToPool()
    {

    }

    void DetachBackgrounds()
    {
    }

    void RetachBackgrounds()
    {

    }
}
