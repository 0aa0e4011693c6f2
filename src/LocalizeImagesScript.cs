/*
 * Swaps the sprite of this object's Image once, in Start, for the one assigned to the current
 * language code. A language with no assigned sprite keeps whatever sprite the Image already had. A
 * code that matches no case resets the Image to that same original sprite. If the Image ends up
 * with no sprite at all, the English sprite is used as a last fallback. The swap happens only in
 * Start, so a language change after the object starts does not update the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeImagesScript : MonoBehaviour {
	
	/// <summary>
	/// One optional sprite per supported language code. Any of them may be left unassigned in the
	/// Inspector, and the matching case then keeps the original sprite.
	/// </summary>
	public Sprite translatedSprite_ar;
	public Sprite translatedSprite_cs;
	public Sprite translatedSprite_en;
	public Sprite translatedSprite_de;
	public Sprite translatedSprite_es;
	public Sprite translatedSprite_fr;
	public Sprite translatedSprite_it;
	public Sprite translatedSprite_ja;
	public Sprite translatedSprite_ko;
	public Sprite translatedSprite_nl;
	public Sprite translatedSprite_pl;
	public Sprite translatedSprite_pt;
	public Sprite translatedSprite_ru;
	public Sprite translatedSprite_uk;
	public Sprite translatedSprite_tr;
	public Sprite translatedSprite_vi;
	public Sprite translatedSprite_zht;
	public Sprite translatedSprite_zhs;

	/// <summary>
	/// Records the sprite set on the Image before localisation. The default branch restores it.
	/// </summary>
	private Sprite defaultSprite;

	// Use this for initialization
	void Start () {
		defaultSprite = gameObject.GetComponent<Image>().sprite;

		// Codes are compared exactly and are case-sensitive, so "EN" or "zh-Hans" would fall to
		// the default branch.
		switch(LanguageController.Instance.GetLanguage())
		{
            case "ar":
                if (translatedSprite_ar != null)
                    gameObject.GetComponent<Image>().sprite = translatedSprite_ar;
                break;
            case "cs":
			    if (translatedSprite_cs != null)
				    gameObject.GetComponent<Image>().sprite = translatedSprite_cs;
			    break;
            case "ru":
            	if (translatedSprite_ru != null)
		            gameObject.GetComponent<Image>().sprite = translatedSprite_ru;
	            break;
            case "uk":
                if (translatedSprite_uk != null)
                    gameObject.GetComponent<Image>().sprite = translatedSprite_uk;
                break;
            case "en":
                if (translatedSprite_en != null)
                    gameObject.GetComponent<Image>().sprite = translatedSprite_en;
                break;
            case "fr":
                if (translatedSprite_fr != null)
                    gameObject.GetComponent<Image>().sprite = translatedSprite_fr;
                break;
			case "de":
				if (translatedSprite_de != null)
				    gameObject.GetComponent<Image>().sprite = translatedSprite_de;
			    break;
			case "it":
				if (translatedSprite_it != null)
				    gameObject.GetComponent<Image>().sprite = translatedSprite_it;
				break;
			case "ja":
				if (translatedSprite_ja != null)
					gameObject.GetComponent<Image>().sprite = translatedSprite_ja;
				break;
           	case "ko":
                if (translatedSprite_ko != null)
                    gameObject.GetComponent<Image>().sprite = translatedSprite_ko;
           		break;
			case "es":
				if (translatedSprite_es != null)
				    gameObject.GetComponent<Image>().sprite = translatedSprite_es;
				break;
			case "tr":
				if (translatedSprite_tr != null)
				    gameObject.GetComponent<Image>().sprite = translatedSprite_tr;
				break;
			case "nl":
				if (translatedSprite_nl != null)
				    gameObject.GetComponent<Image>().sprite = translatedSprite_nl;
				break;
			case "pl":
				if (translatedSprite_pl != null)
				    gameObject.GetComponent<Image>().sprite = translatedSprite_pl;
				break;
			case "pt":
				if (translatedSprite_pt != null)
				    gameObject.GetComponent<Image>().sprite = translatedSprite_pt;
				break;
			case "vi":
				if (translatedSprite_vi != null)
				    gameObject.GetComponent<Image>().sprite = translatedSprite_vi;
				break;
			// The two Chinese variants use the codes "zh-CHT" and "zh-CHS", not plain "zh".
			case "zh-CHT":
				if (translatedSprite_zht != null)
				    gameObject.GetComponent<Image>().sprite = translatedSprite_zht;
				break;
			case "zh-CHS":
				if (translatedSprite_zhs != null)
				    gameObject.GetComponent<Image>().sprite = translatedSprite_zhs;
				break;
			// The Image still holds defaultSprite at this point, so this assignment leaves the
			// picture as it was.
			default:
				gameObject.GetComponent<Image>().sprite = defaultSprite;
				break;
		}

		// Only reached when the Image started without a sprite and no translated sprite replaced
		// it. For example, with language "ja", translatedSprite_ja unassigned and an empty Image,
		// the English sprite is shown. If that is also unassigned, the Image stays empty.
		if (gameObject.GetComponent<Image>().sprite == null)
			gameObject.GetComponent<Image>().sprite = translatedSprite_en;
	}
}
