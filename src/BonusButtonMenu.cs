/*
 * A slot showing the icon of the store product whose id it holds, or defIcon when the id is -1.
 * While hovered it pulses its hover transform. LevelSelect fills these slots through id and clears
 * them through empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusButtonMenu : MonoBehaviour {
    private int _id = -1;

    public int id {
        get {
            return _id;
        }
        // Any value above -1 looks the product up in the store and shows its icon; -1 or lower
        // puts defIcon back.
        set {
            _id = value;
            if (value > -1) {
                Debug.Log("ziskavam info o " + value);
                Store.Product product = Store.StoreManager.Instance.getProduct(value);
                Debug.Log("nastavuju ikonu " + product.iconName);
                icon.sprite = product.icon;
            } else {
                icon.sprite = defIcon;
            }
        }
    }

    public Image icon;
    public Sprite defIcon;
    public Text count;

    public Transform hover;
    public float hoverSpeed = 3f;
    public bool hovered;
    private float hoverTimer;

    private void Update() {
        // After hovered turns false the pulse keeps running until the scale falls to about 1.02,
        // so it eases out instead of snapping. The scale swings between 1.0 and 1.2 and starts at
        // 1.0, because the cosine of 0 is 1.
        if (hovered || hover.localScale.x > 1.02f) {
            hover.localScale = new Vector3(1.1f - 0.1f * Mathf.Cos(hoverTimer * hoverSpeed), 1.1f - 0.1f * Mathf.Cos(hoverTimer * hoverSpeed), 1);
            hoverTimer += Time.deltaTime;
        } else {
            hoverTimer = 0;
            hover.localScale = Vector3.one;
        }
    }

    private void Start() {
        // Applies the default sprite only if no id was set before Start ran.
        if (_id == -1) {
            icon.sprite = defIcon;
        }
    }

    public void empty() {
        id = -1;
    }
    
}
