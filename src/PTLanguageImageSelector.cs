/*
 * At start, swaps the attached Image's sprite for the entry matching the current language; when no
 * entry matches, FirstOrDefault yields a default struct and the sprite set in the scene stays.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

[RequireComponent(typeof(Image))]
public class PTLanguageImageSelector : MonoBehaviour
{
	[System.Serializable]
	public struct LocalisedImage
    {
        public PTLanguage lang;
        public Sprite image;
    }

    public LocalisedImage[] localisedImages;
    
	void Start() {

        PTLanguage current_lang = PTLanguages.GetCurrentLanguage();
        var picked = localisedImages.FirstOrDefault(item => item.lang == current_lang);

        if (picked.lang != default(PTLanguage)) {
            gameObject.GetComponent<Image>().sprite = picked.image;
        }
    }
}
