/*
 * Builds count UI strips from the part prefab, fanned evenly around this transform with random
 * widths, and shuffles their order. A fade starts when fadeIn or fadeOut is set. Over duration
 * seconds, strips switch one after another to alpha fadeTo, or for fadeOut back to zero. Each
 * strip's own StormFadePart then jitters it. init is guarded, so reset and show work even before
 * Start.
 */
using SVGImporter;
using UnityEngine;

public class StormFade : MonoBehaviour {

	public GameObject part;
	public int count = 30;

	public float duration = 1;

	public float minWidth = 250;
	public float maxWidth = 500;
	public float height = 1280;
	public float fadeTo = 0.6f;

	private RectTransform[] parts;
	private StormFadePart[] partsHandlers;

	private float time;

	public bool fadeIn = false;
	public bool fadeOut = false;

	private bool initalized;

	void Start () {
		init();
	}

	private void init() {
		if(!initalized) {
			parts = new RectTransform[count];
			partsHandlers = new StormFadePart[count];
			
			for(int i=0;i<count;i++){
				parts[i] = (RectTransform) Instantiate(part).transform;
				parts[i].SetParent(transform);
				parts[i].localScale = Vector3.one;
				parts[i].localPosition = Vector3.zero;
				// Integer arithmetic: count 30 gives 12° steps, while count 7 truncates 360/7 to
				// 51° for the first strip.
				parts[i].eulerAngles = new Vector3(0, 0, 360 * i / count);
				parts[i].sizeDelta = new Vector2(Random.Range(minWidth, maxWidth), height);
				parts[i].name = "part" + i;
				partsHandlers[i] = parts[i].GetComponent<StormFadePart>();
				partsHandlers[i].color = new Color(255,255,255,0);
			}

			// The shuffle makes strips appear in random order instead of around the circle.
			shuffleArray();

			initalized = true;
		}
	}

	// Update is called once per frame
	void Update () {

		// time is zero only at the start of a fade, so each part's jitter is restored once per
		// fade.
		if((fadeIn || fadeOut) && time == 0) {
			reset();
		}

		if(fadeIn)
			show();

		if(fadeOut) 
			show(true);

	}

	void show(){
		show(false);
	}

	public void reset () {
		init();
		
		for(int i=0;i<count;i++){
			partsHandlers[i].reset();
		}
	}

	void show(bool hide) {
		init();

		for(int i=0;i<count;i++){
			// With duration 1, count 30 and time 0.5, 15 >= i holds for i 0..15, so 16 strips are
			// at fadeTo.
			partsHandlers[i].color.a = ((time / duration) * count >= i) ? fadeTo : 0f;

			// For fadeOut the alpha is inverted: strips already reached drop to zero and the rest
			// stay at fadeTo.
			if(hide)
				partsHandlers[i].color.a = fadeTo - partsHandlers[i].color.a;
		}
		

		// time advances after the alphas are set, so the first frame of a fade shows only strip 0.
		time += Time.deltaTime;

		// Clearing both flags and zeroing time ends the fade and lets the next one reset the parts
		// again.
		if(time >= duration) {
			fadeIn = false;
			fadeOut = false;
			time = 0;
		}
	}


	/// <summary>
	/// Random.Range with ints excludes its upper bound, so r stays below t and every element is
	/// moved. Both arrays are swapped together so each handler stays paired with its transform.
	/// </summary>
	private void shuffleArray() {
		for (int t = parts.Length - 1; t > 0; t--) {
			int r = Random.Range(0, t);
			RectTransform tmp = parts[t];
			StormFadePart tmpi = partsHandlers[t];
			parts[t] = parts[r];
			parts[r] = tmp;
			partsHandlers[t] = partsHandlers[r];
			partsHandlers[r] = tmpi;
		}
	}
}
