/*
 * Scrolls each background line's main texture vertically at its own speed. While fadeOut is set,
 * it also pulls each line's material color toward green.
 */
using UnityEngine;

public class BackgroundAnimator : MonoBehaviour {
    
    public bool fadeOut = false;
    public float timeFromFadeOut = 0;
    
    [System.Serializable]
    public class BackLine {
        public MeshRenderer background;
        public float speed;
        public float offset;

        private Transform _transform;

        private BackLine() {
        }

        public Transform transform
        {
            get {
                if (_transform == null)
                {
                    _transform = background.gameObject.transform;
                }

                return _transform;
            }
        }
    }
    public BackLine[] backgrounds;
    
	void Start () {
        
    }
	
	void Update () {
        // The fade start time is recorded once; the int cast means any value below 1 counts as not
        // yet set.
        if (fadeOut && (int)timeFromFadeOut == 0) {
            timeFromFadeOut = Time.timeSinceLevelLoad;
        }

        if (!fadeOut && (int)timeFromFadeOut != 0) {
            timeFromFadeOut = 0;
        }

        foreach (var l in backgrounds)
        {
            if (fadeOut) {
                // The lerp factor grows with fade time, e.g. speed 2 after 5 s gives 0.1 per
                // frame, applied to the already blended color.
                var c = Color.Lerp(l.background.material.color, Color.green, 0.01f*l.speed*(Time.timeSinceLevelLoad - timeFromFadeOut));
                l.background.material.color = c;
            }
            
            // The horizontal offset is fixed per line; the vertical offset keeps growing with time
            // since level load.
            l.background.material.SetTextureOffset("_MainTex", new Vector2(l.offset*0.125f, 0.5f*l.speed*Time.timeSinceLevelLoad));
        }
    }
}
