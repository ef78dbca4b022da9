/*
 * TextLocalizer applies the current language's font to every child Text, including inactive ones,
 * with point filtering. It then fills each configured entry with its localized string. Unless
 * isOptions is set, the component removes itself after Start. When kept, Work can be called again
 * to refresh the texts.
 */
using UnityEngine.UI;
using UnityEngine;

public class TextLocalizer : MonoBehaviour
{
	public LocalizedData[] LocalizableTexts;
	public bool isOptions = false;

	void Start()
	{
		Text[] allTexts = GetComponentsInChildren<Text>(true);

		Font generalFont = Localization.GetFont();
        generalFont.material.mainTexture.filterMode = FilterMode.Point;
        generalFont.material.mainTexture.anisoLevel = 0;

		for (int i = 0; i < allTexts.Length; i++)
		{
            // Fonts are compared by name, so a different font asset with the same name is left in
            // place.
            if (allTexts[i].font == null || generalFont.name != allTexts[i].font.name)
            {
                allTexts[i].font = generalFont;
            }
            allTexts[i].SetAllDirty();
		}

		Work();

		if (!isOptions)
			Destroy(this);
	}

	public void Work()
    {
        for (int i = 0; i < LocalizableTexts.Length; i++)
        {
            if (LocalizableTexts[i].textObject != null)
            {
                LocalizableTexts[i].textObject.text = Localization.Localize(LocalizableTexts[i].ID);
                LocalizableTexts[i].textObject.font = Localization.GetFont();
            }
            else
            {
                Debug.Log("MISSING OBJECT FOR " + LocalizableTexts[i].ID);
            }
        }
    }
}
