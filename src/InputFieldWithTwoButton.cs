/*
 * Integer input field with plus and minus buttons that keeps its value within minVal to maxVal.
 * The buttons move the value by step and rewrite the text. Finishing an edit parses the text and
 * clamps it, or restores the last value when parsing fails.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InputFieldWithTwoButton : MonoBehaviour
{
	[SerializeField]
	private int minVal = 1;
	[SerializeField]
	private int maxVal = 99;
	[SerializeField]
	private int step = 1;
	public InputField inputField;
	public Button plus;
	public Button minus;

	private int _val = 0;

	public void AddListener(UnityAction<string> method)
	{
		inputField.onValueChanged.AddListener (method);
	}

	// Use this for initialization
	private void Awake ()
	{
		if (int.TryParse (inputField.text, out _val)) {
			_val = Mathf.Clamp (_val, minVal, maxVal);
		} else {
			// Non-numeric starting text gives -1, so the first plus click yields 0, which clamps
			// up to minVal (1 by default).
			_val = -1;
		}
		plus.onClick.AddListener (OnBtnPlusClick);
		minus.onClick.AddListener (OnBtnMinusClick);
		inputField.onEndEdit.AddListener (CheckVal);
	}
	public void SetValue(int val)
	{
		CheckVal (val.ToString ());
	}

	private  void OnBtnPlusClick()
	{
		ChangeVal (step);
		inputField.text = _val.ToString ();
	}
	private  void OnBtnMinusClick()
	{
		ChangeVal (-step);
		inputField.text = _val.ToString ();
	}
	private  void ChangeVal(int val)
	{
		_val = _val + val;
		_val = Mathf.Clamp (_val, minVal, maxVal);
	}

	private void CheckVal(string val)
	{
		int num = 0;
		if (int.TryParse (val, out num)) {
			_val = Mathf.Clamp (num, minVal, maxVal);
		} 
		inputField.text = _val.ToString ();
	}
}
