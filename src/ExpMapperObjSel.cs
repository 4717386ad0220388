/*
 * Shows one BSMapMeta's name and min/max bounds in editable fields and writes edits back to that
 * object. Keystrokes are filtered and clamped to 0–100 as they are typed, and the number is
 * committed when editing ends. Preview and delete clicks pass the object to callbacks the owner
 * assigns.
 */
using System;
using System.Text.RegularExpressions;
using AppMain;
using UnityEngine;
using UnityEngine.UI;

public class ExpMapperObjSel : MonoBehaviour
{
    public Text textExp;
    public InputField inputMin;
    public InputField inputMax;
    public Button btnPreivew;
    public Button btnDelete;

    public BSMapMeta mapMeta;
    
    public Action<BSMapMeta> OnPreviewClick;
    public Action<BSMapMeta> OnDeleteClick;

    public void Init(BSMapMeta mapMeta)
    {
        this.mapMeta = mapMeta;
        textExp.text = mapMeta.bsName;
        inputMin.text = mapMeta.min.ToString();
        inputMax.text = mapMeta.max.ToString();

        inputMin.onEndEdit.AddListener(OnInputMin);
        // The filter runs on every change, so the value is already clamped by the time onEndEdit
        // commits it.
        inputMin.onValueChanged.AddListener((v) => { StrValueRegex(inputMin, v, 0, 100); });

        inputMax.onEndEdit.AddListener(OnInputMax);
        inputMax.onValueChanged.AddListener((v) => { StrValueRegex(inputMax, v, 0, 100); });

        btnPreivew.onClick.AddListener(()=> 
        {
            OnPreviewClick(this.mapMeta);
        });

        btnDelete.onClick.AddListener(()=> 
        {
            OnDeleteClick(this.mapMeta);
        });
    }

    private void OnInputMin(string str)
    {
        // Reads the field rather than the argument; empty or unparsable text leaves mapMeta.min
        // unchanged.
        if (int.TryParse(inputMin.text, out int min))
        {
            mapMeta.min = min;
        }
    }

    private void OnInputMax(string str)
    {
        if (int.TryParse(inputMax.text, out int max))
        {
            mapMeta.max = max;
        }
    }
    
    private void StrValueRegex(InputField input, string v, int min, int max)
    {
        // Allows up to three digits, e.g. typing "150" parses to 150, clamps to 100 and is
        // replaced without firing onValueChanged again.
        if (Regex.IsMatch(v, @"^\d{0,3}$"))
        {
            if (int.TryParse(v, out int value))
            {
                int newValue = Mathf.Clamp(value, min, max);
                if (value != newValue)
                {
                    value = newValue;
                    input.SetTextWithoutNotify(value.ToString());
                }
            }
        }
        else
        {
            // Any other input, e.g. "12a", is cut back by one character to "12"; an empty field
            // becomes "0".
            if (input.text == "")
            {
                input.text = "0";
            }
            else
            {
                input.text = v.Substring(0, v.Length - 1);
            }
        }
    }
}
