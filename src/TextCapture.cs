using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Name plates of the company and the ships (Subview/Misc/CaptureCanvas). A name is drawn into
/// textName for one frame; PlayerPrefs NAME_{id} keeps which name is drawn (id 0 is the company,
/// other ids are ship idx).
/// </summary>
public class TextCapture : MonoBehaviour
{
    public Text textName;

    public static bool IsNameTextureExist(int id)
    {
        return PlayerPrefs.HasKey(string.Format("NAME_{0}", id));
    }

    public IEnumerator CaptureMultipleName(Dictionary<int, string> names)
    {
        foreach (KeyValuePair<int, string> name in names)
        {
            textName.text = name.Value;
            yield return new WaitForEndOfFrame();

            PlayerPrefs.SetString(string.Format("NAME_{0}", name.Key), name.Value);
        }
        PlayerPrefs.Save();

        Destroy(gameObject);
    }
}
