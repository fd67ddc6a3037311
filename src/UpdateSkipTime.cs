/*
 * Frame throttle: Update adds Time.deltaTime and returns true once per interval, keeping the
 * leftover, so 0.06 then 0.06 against 0.1 returns true once and carries 0.02.
 */
using UnityEngine;

public class UpdateSkipTime 
{ 
    private float AddSkipTime;
    private float _UpdateSkipTime = 0.1f;

    void Awake()
    {
        Reset();
    }
    public void Reset()
    {
        AddSkipTime = 0;
    }

  public   void SetSkipTime(float SkipTime) { _UpdateSkipTime = SkipTime; }
    public bool Update()
    {
        AddSkipTime += Time.deltaTime;
        if (AddSkipTime < _UpdateSkipTime)
        {
            return false;
        }

        AddSkipTime -= _UpdateSkipTime;
        return true;
    }

 
}
