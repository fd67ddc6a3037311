/*
 * Maps a value in 0..1 onto the named cross-platform axis in -1..1, so 0.75 gives 0.5.
 */
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class InputAxisScrollbar : MonoBehaviour
    {
        public string axis;

        private void Update()
        {
        }

        public void HandleInput(float value)
        {
            CrossPlatformInputManager.SetAxis(axis, value*2f - 1f);
        }
    }
}
