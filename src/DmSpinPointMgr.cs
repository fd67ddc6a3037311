/*
 * Shows up to six spin-point indicators, and spinCount holds how many are counted. Each increase
 * activates the next Animator and sets its doAppear flag. Each decrease clears the flag on the
 * highest one still active with the flag set. A reset hides them all and sets the count back to
 * zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DmSpinPointMgr : MonoBehaviour
{

    const string DO_APPEAR = "doAppear";

    public List<Animator> spinPoints; 
    public int spinCount;

    bool inited;

    void OnEnable()
    {
    }

    IEnumerator DisableAnimators()
    {
        // 앞단에서 한번 애니메이션 상태를 초기화 해줍니다.
        yield return null;
        foreach (Animator anim in spinPoints)
        {
            anim.gameObject.SetActive(false);
        }
    }

    public void IncreaseSpinCount()
    {
        // The cap of 6 needs at least six entries in spinPoints. With spinCount at 2,
        // spinPoints[2] is shown and the count becomes 3.
        if (spinCount < 6)
        {
            spinPoints[spinCount].gameObject.SetActive(true);
            spinPoints[spinCount].SetBool(DO_APPEAR, true);

            ++spinCount;
        }
    }

    public void DecreaseSpinCount()
    {
        if (spinCount <= 6 && spinCount > 0)
        {
            // The scan runs from index 5 down. The matched object stays active and only loses its
            // flag, so the next decrease skips it. If nothing matches, spinCount is unchanged.
            for (int i = 5; i >= 0; --i)
            {
                if (spinPoints[i].gameObject.activeInHierarchy && spinPoints[i].GetBool(DO_APPEAR))
                {
                    spinPoints[i].SetBool(DO_APPEAR, false);
                    --spinCount;
                    break;
                }
            }
        }
    }

    public void ResetSpinPoint()
    {
        // Does nothing when the count is already 0.
        if (spinCount > 0)
        {
            spinCount = 0;

            // 한번 초기화를 하고 
            foreach(Animator anim in spinPoints)
            {
                anim.gameObject.SetActive(false);
                anim.SetBool(DO_APPEAR, false);
            }
        }
    }
}
