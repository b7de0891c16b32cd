/*
 * Shows the stored language on the label and popup when enabled; choosing one saves it and
 * re-translates all text under the enclosing UIRoot.
 */
using UnityEngine;

public class ButtonLanguages : MonoBehaviour
{
    public UILabel label;
    public UIPopupList popupList;

    void OnEnable() {
        label.text = XTools.GetCurrentLanguage();
        popupList.value = label.text;
    }
    void Update () {
    }
    public void SetLanguage() {
        label.text = UIPopupList.current.value;
        XTools.SetCurrentLanguage(label.text);
        XTools.CodeToText(NGUITools.FindInParents<UIRoot>(transform).gameObject);
    }
}
